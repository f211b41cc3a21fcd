/*
 * A tap on the main menu's start is refused while the wait mask covers it; after nine seconds it
 * opens loading.
 */
using Xunit;

public class HostTests : GameTest
{
    [Fact]
    public void StartUnderTheWaitMaskIsRefusedUntilTheMaskLifts()
    {
        Assert.Equal("error: tap refused: Canvas/MainMenu is under Canvas/WaitMask\n", Do("Canvas/MainMenu onStart"));
        Assert.True(Active("Canvas/MainMenu"));

        Wait(9);
        Do("Canvas/MainMenu onStart");

        Assert.Equal("City Training", TextAt("LoadingCanvas/Loading/Title/Scene"));
    }
}
