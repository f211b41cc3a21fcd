/*
 * Tests the garage's dialogs and popups. They cover the daily paint task's tip and mission badge,
 * where MissionDlg scrolls its achievement list, the shop opening on the VIP or the gift tab, the
 * repair timer that blocks a race, the top downloads lists with their tabs, and the wrapping of
 * the login day. Every test but the last enters the car list through EnterGarage. The last one
 * seeds PlayerPrefs and restarts the game instead.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogTests : GameTest
{
    const string Menu = "Canvas/Garage/OperateCarList/";

    /// <summary>
    /// Reads the object's own active flag, which, unlike Active, ignores whether its parents are
    /// active.
    /// </summary>
    static bool ActiveSelf(string path)
    {
        return Host.Find(path).activeSelf;
    }

    [Fact]
    public void PaintTaskShowsItsTipAndMissionDlgScrollsToTheFirstUnclaimedAchievement()
    {
        EnterGarage();
        // The test relies on a paint-a-car task being among today's tasks and fails here if the
        // daily draw has none.
        Assert.Contains(XGlobal.instance.taskIdxes, i => XGameConfigs.instance.dailyTasks[i].type == XGameConfigs.MissionType.PaintCar);
        Assert.False(ActiveSelf(Menu + "Others/BtnMission/New"));
        LocalDB.diamond = 10;

        Do("Canvas OnOperateColor");
        Do("Canvas/Garage/OperateColor/CarColors/PaintListItem(Clone)[2] OnPointerClick");
        Do("Canvas onPaintColor");

        Assert.Equal("Paint a Car Task Complete!", TextAt("TipCanvas/NormalTip/Text"));
        Assert.True(ActiveSelf(Menu + "Others/BtnMission/New"));

        Do("escape");
        Do("Canvas OnRight");
        // Gold is set to exactly the second car's unlock price so that onBuyCar can buy it before
        // the mission dialog opens.
        LocalDB.gold = XGameConfigs.instance.cars[1].unlockPrice.price;
        Do("Canvas onBuyCar");
        Do("Canvas commonClick BtnMission");

        // MissionDlg is expected to scroll its achievement list to the first unclaimed one, index
        // 5 here, which leaves the content at y 500.
        Assert.Equal(5, XGlobal.firstAchieveRewardNoGettedIdx);
        Assert.True(Active("Canvas/MissionDlg"));
        Assert.Equal(500, Get<MissionDlg>("Canvas/MissionDlg").achieveScroll.content.anchoredPosition.y);
    }

    [Fact]
    public void VipAndGiftsOpenTheShopOnTheirOwnTab()
    {
        EnterGarage();

        Do("Canvas commonClick vip");
        Assert.True(Active("Canvas/ShopDlg"));
        // Only the tab that matches the button may be active: Vip for the vip button, then CarGift
        // for GIFTS.
        Assert.Equal(new[] { false, true, false }, new[] { "Diamond", "Vip", "CarGift" }.Select(t => Active("Canvas/ShopDlg/Tabs/" + t)));

        Wait(1);
        Do("escape");
        Assert.False(Active("Canvas/ShopDlg"));
        Do("Canvas commonClick GIFTS");
        Assert.Equal(new[] { false, false, true }, new[] { "Diamond", "Vip", "CarGift" }.Select(t => Active("Canvas/ShopDlg/Tabs/" + t)));
    }

    [Fact]
    public void ACarUnderRepairShowsTheTimerAndCannotRace()
    {
        EnterGarage();
        // With the current car under repair, OnRaceNow must show the repair timer instead of the
        // ad tool panel and hide the Next button.
        LocalDB.startMaintainCar(0);

        Do("Canvas OnRaceNow");

        Assert.False(Active("Canvas/AdToolPanel"));
        Assert.True(Active("Canvas/MaintainTimerDlg"));
        Assert.False(Active(Menu + "Btn-Next"));
    }

    /// <summary>
    /// Returns one string per row of the given list, joining the texts of the row's Rank, Name and
    /// Hot children, as in "1 Veyron 950".
    /// </summary>
    static string[] Rows(string panel)
    {
        Transform t = Host.Find("Canvas/ABTopDownloadsDlg/Scroll/" + panel).transform;
        // Select(t.GetChild) maps each index from 0 to childCount - 1 to that child, in sibling
        // order.
        return Enumerable.Range(0, t.childCount).Select(t.GetChild)
            .Select(i => string.Join(" ", new[] { "Rank", "Name", "Hot" }.Select(n => i.Find(n).GetComponent<Text>().text))).ToArray();
    }

    [Fact]
    public void TopDownloadsListExtraCarsAndLevelsByHotNumWithTabs()
    {
        EnterGarage();

        Do("Canvas commonClick Btn-AB_Top");

        Assert.True(Active("Canvas/ABTopDownloadsDlg"));
        // Both lists are expected to rank by Hot number, highest first. The level list is the tab
        // shown when the dialog opens.
        Assert.Equal(new[] { "1 Veyron 950", "2 Veneno 900", "3 Lykan 850" }, Rows("CarList"));
        Assert.Equal(new[] { "1 Snow 1200", "2 Desert 800", "3 Harbor 600" }, Rows("LevelList"));
        Assert.True(Active("Canvas/ABTopDownloadsDlg/Scroll/LevelList"));
        Assert.False(Active("Canvas/ABTopDownloadsDlg/Scroll/CarList"));

        Do("Canvas/ABTopDownloadsDlg/Tabs/Car OnPointerClick");
        Assert.True(Active("Canvas/ABTopDownloadsDlg/Scroll/CarList"));
        Assert.False(Active("Canvas/ABTopDownloadsDlg/Scroll/LevelList"));
    }

    [Fact]
    public void AStoredLoginDayPastSevenWrapsToDayOne()
    {
        // A stored day of 8 with the last login yesterday: the restart must find a reward due and
        // wrap the day back to 1.
        PlayerPrefs.SetInt(".loginDay", 8);
        PlayerPrefs.SetString(".loginDate", DateTime.Today.AddDays(-1).ToString());

        Host.Restart();

        Assert.True(LocalDB.hasLoginReward);
        Assert.Equal(1, LocalDB.loginDay);
    }
}
