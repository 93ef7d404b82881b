// Stand-in for UnityEngine.Rendering.SortingGroup (Unity engine): keeps the sorting order and layer the game
// sets for a group of renderers; draws nothing.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (!(from is SortingGroup g)) return;
            sortingOrder = g.sortingOrder;
            sortingLayerName = g.sortingLayerName;
        }
    }
}
