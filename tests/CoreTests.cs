/*
 * Tests core game services, each on a game freshly started by GameTest. They cover trimming of the
 * car list at boot, the daily task draw and whether it survives a restart, how MsgFacade messages
 * take effect before and after the menu starts a race, DelayInvoke timing, the best-time text of a
 * chosen match, and the main menu's buttons. Steps are driven through Do commands and Wait, which
 * advances game time. Results are read back from LocalDB, the config and global singletons,
 * RiseSdk's call log and the object tree.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CoreTests : GameTest
{
    [Fact]
    public void BootDropsUnusedCarsAndKeepsTodaysTasksOnASecondStart()
    {
        Assert.Equal(17, XGameConfigs.instance.cars.Count);
        Assert.DoesNotContain(XGameConfigs.instance.cars, car => car.name == "Prototype");

        int[] tasks = XGlobal.instance.taskIdxes;
        // The first two daily task slots must hold tasks 0 and 1. Four distinct indices are
        // expected in all, and every later one lies between 2 and the last daily task index.
        Assert.Equal(new[] { 0, 1 }, tasks.Take(2));
        Assert.Equal(4, tasks.Distinct().Count());
        Assert.All(tasks.Skip(2), i => Assert.InRange(i, 2, XGameConfigs.instance.dailyTasks.Length - 1));

        // A restart on the same day must not count as a new day, so the stored task choice is
        // expected to come back unchanged.
        Host.Restart();

        Assert.False(LocalDB.isNewDay);
        Assert.Equal(tasks, XGlobal.instance.taskIdxes);
    }

    [Fact]
    public void MessagesReachEveryMediatorUntilTheMenuLeavesForTheRace()
    {
        Wait(9);

        MsgFacade.sendMsg(MsgFacade.MsgType.OnBack);
        MsgFacade.sendMsg(MsgFacade.MsgType.ShowSettingDlg);

        Assert.Contains("OnExit()", RiseSdk.Instance.Calls);
        Assert.True(Active("Canvas/SettingDlg"));

        // Once onStart has run, neither OnBack nor ShowSelectLevel is expected to take effect any
        // more.
        Get<UIMainMenu>("Canvas/MainMenu").onStart();
        // The log is cleared so the check below sees only calls made after leaving the menu.
        RiseSdk.Instance.Calls.Clear();
        MsgFacade.sendMsg(MsgFacade.MsgType.OnBack);
        MsgFacade.sendMsg(MsgFacade.MsgType.ShowSelectLevel);

        Assert.DoesNotContain("OnExit()", RiseSdk.Instance.Calls);
        Assert.False(Host.Find("Canvas/SelectLevel").activeSelf);
    }

    [Fact]
    public void DelayedActionRunsOnceAtItsTime()
    {
        int runs = 0;
        DelayInvoke.delayDo(() => runs++, 1f);

        // 0.9 s is still before the 1 s delay, 0.9 + 0.2 = 1.1 s is past it, and five more seconds
        // show the action does not repeat.
        Wait(0.9f);
        Assert.Equal(0, runs);
        Wait(0.2f);
        Assert.Equal(1, runs);
        Wait(5);
        Assert.Equal(1, runs);
    }

    [Fact]
    public void SelectedMatchShowsItsStoredBestTime()
    {
        EnterGarage();
        // 83.5 seconds is 1 minute 23.5 seconds, so the text must read 01:23.500 once the match
        // item at index [2] is clicked.
        LocalDB.updateLevelBestTime(0, 2, 83.5f);

        Do("Canvas OnNext");
        Wait(1);
        Do("Canvas/SelectLevel/Panel/Panel/LevelItem0 onClick");
        Wait(1);
        Do("Canvas/SelectMatch/Panel/MatchList/Content/MatchListItem(Clone)[2] OnPointerClick");

        Assert.Equal("01:23.500", TextAt("Canvas/SelectMatch/Panel/BestTime"));
    }

    [Fact]
    public void MainMenuSavesOnBackOpensSettingsAndStartsTheGarageOrTheGuideRace()
    {
        Wait(9);
        string prefs = Path.Combine(dataPath, "prefs.json");
        // No prefs file exists before escape, so its presence afterwards shows that backing out of
        // the main menu saves preferences.
        Assert.False(File.Exists(prefs));

        Do("escape");

        Assert.True(File.Exists(prefs));
        Assert.Contains("OnExit()", RiseSdk.Instance.Calls);

        Do("Canvas/MainMenu onSetting");
        Assert.True(Active("Canvas/SettingDlg"));

        LocalDB.updateForceGuide(false);
        LocalDB.updateLoginReward(false);
        Do("Canvas/MainMenu onStart");
        Assert.True(Active("Canvas/Garage"));
        Assert.False(Active("Canvas/MainMenu"));

        Wait(1);
        Do("escape");
        Assert.True(Active("Canvas/MainMenu"));
        // With the forced guide switched back on, Start leads to the guide scene instead of the
        // garage.
        LocalDB.updateForceGuide(true);
        Do("Canvas/MainMenu onStart");
        Wait(1);

        Assert.Equal(XGlobal.XReadOnly.GUIDE_SCENE, Application.loadedLevelName);
    }
}
