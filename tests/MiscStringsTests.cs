/*
 * Checks that after GameContent.Use, MiscStrings is loaded, returns text for known keys and
 * "<NO-KEY> key" otherwise.
 */
using Xunit;

public class MiscStringsTests
{
    [Fact]
    public void KnownKeyGivesItsTextAndUnknownKeyTheMarker()
    {
        GameContent.Use();
        Assert.True(MiscStrings.loaded);
        Assert.Equal("Well done!", MiscStrings.Get("well_done"));
        Assert.Equal("<NO-KEY> no-such-key", MiscStrings.Get("no-such-key"));
    }
}
