/*
 * Checks that a first start shows the wait mask with no match levels, and that after nine game
 * seconds four levels arrive and the main menu replaces the mask.
 */
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void ExtraDataArrivesAfterTheFallbackAndLiftsTheWaitMask()
    {
        Assert.Empty(XGameConfigs.instance.matchLevels);
        Assert.True(Active("Canvas/WaitMask"));

        Wait(9);

        Assert.Equal(4, XGameConfigs.instance.matchLevels.Count);
        Assert.Equal("City", XGameConfigs.instance.matchLevels[0].name);
        Assert.False(Active("Canvas/WaitMask"));
        Assert.True(Active("Canvas/MainMenu"));
    }
}
