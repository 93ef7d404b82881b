// Stand-in for the namespaces FuseSystem and SO (asset-store packages): src imports them but uses
// none of their types (SuperPool, DialogueStrings, ContextEntry... are the game's own), so they only
// need to exist.
namespace FuseSystem
{
    internal static class NamespaceMarker { }
}

namespace SO
{
    internal static class NamespaceMarker { }
}
