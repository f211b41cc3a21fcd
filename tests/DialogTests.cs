using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogTests : GameTest
{
    const string Menu = "Canvas/Garage/OperateCarList/";

    static bool ActiveSelf(string path)
    {
        return Host.Find(path).activeSelf;
    }

    [Fact]
    public void PaintTaskShowsItsTipAndMissionDlgScrollsToTheFirstUnclaimedAchievement()
    {
        EnterGarage();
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
        LocalDB.gold = XGameConfigs.instance.cars[1].unlockPrice.price;
        Do("Canvas onBuyCar");
        Do("Canvas commonClick BtnMission");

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
        Assert.Equal(new[] { false, true, false }, new[] { "Diamond", "Vip", "CarGift" }.Select(t => Active("Canvas/ShopDlg/Tabs/" + t)));

        Wait(1);
        Do("escape");
        Assert.False(Active("Canvas/ShopDlg"));
        Do("Canvas commonClick GIFTS");
        Assert.Equal(new[] { false, false, true }, new[] { "Diamond", "Vip", "CarGift" }.Select(t => Active("Canvas/ShopDlg/Tabs/" + t)));
    }

    [Fact]
    public void UnpaidBillingChangesNothingAndPaidBillingAddsDiamondsVipAndAdFree()
    {
        EnterGarage();
        Do("Canvas commonClick vip");
        float diamond = LocalDB.diamond;

        XGlobal.DoBilling(1);
        Assert.DoesNotContain(RiseSdk.Instance.Calls, c => c.StartsWith("TrackEvent(FailedBilling"));
        Wait(0.2f);
        Assert.Contains("TrackEvent(FailedBilling, BillingId, 1)", RiseSdk.Instance.Calls);
        Assert.Equal(diamond, LocalDB.diamond);
        Assert.False(LocalDB.hasFreeAd);

        RiseSdk.Instance.SetPaid(true);
        XGlobal.DoBilling(1);
        Assert.Equal(diamond + 12, LocalDB.diamond);
        Assert.True(LocalDB.hasFreeAd);

        XGlobal.DoBilling(77);
        Assert.Equal(0, LocalDB.vipLv);
        Assert.Equal("0", TextAt("Canvas/ShopDlg/Tabs/Vip/VipLevel"));
        Assert.Equal(diamond + 12 + XGlobal.instance.vipSet[0].extraGetDiamond, LocalDB.diamond);
        Assert.Equal("" + LocalDB.diamond, TextAt("Canvas/TOP/Diamond/Text"));
    }

    [Fact]
    public void FreeGoldAndDiamondPayAndCloseTheFreeCoinDlg()
    {
        EnterGarage();
        float gold = LocalDB.gold, diamond = LocalDB.diamond;

        Do("Canvas onFreeGold");
        Assert.True(Active("Canvas/FreeCoinDlg"));
        Do("static XGlobal.getFreeGold");

        Assert.Equal(gold + 300, LocalDB.gold);
        Assert.Equal(gold + 300, PlayerPrefs.GetFloat("Gold"));
        Assert.True(LocalDB.getFreeCoinStartTime() > 0);
        Assert.False(Active("Canvas/FreeCoinDlg"));
        Assert.True(Active(Menu + "Btn-Next"));

        Do("Canvas onFreeGold");
        Assert.True(Active("Canvas/FreeCoinDlg"));
        Do("static XGlobal.getFreeDiamond");
        Assert.Equal(diamond + 2, LocalDB.diamond);
        Assert.False(Active("Canvas/FreeCoinDlg"));
    }

    [Fact]
    public void FreeRepairOfAWornCarLetsItRaceAgain()
    {
        LocalDB.updateCarReducedMaintainNum(0, 100);
        EnterGarage();
        Assert.True(Active(Menu + "NeedsMaintain"));
        Assert.False(Active(Menu + "Btn-Next"));
        Do("Canvas OnRaceNow");
        Assert.False(Active("Canvas/AdToolPanel"));

        Do("Canvas OnOperateMaintain");
        Assert.True(Active("Canvas/MaintainDlg"));
        Do("static XGlobal.getFreeRepair 0");
        Assert.Equal(0, LocalDB.getCarReducedMaintainNum(0));
        Assert.True(ActiveSelf(Menu + "Btn-Next"));
        Do("escape");

        Assert.True(Active(Menu + "Btn-Next"));
        Assert.False(Active(Menu + "NeedsMaintain"));
        Do("Canvas OnRaceNow");
        Assert.True(Active("Canvas/AdToolPanel"));
    }

    [Fact]
    public void ACarUnderRepairShowsTheTimerAndCannotRace()
    {
        EnterGarage();
        LocalDB.startMaintainCar(0);

        Do("Canvas OnRaceNow");

        Assert.False(Active("Canvas/AdToolPanel"));
        Assert.True(Active("Canvas/MaintainTimerDlg"));
        Assert.False(Active(Menu + "Btn-Next"));
    }

    static string[] Rows(string panel)
    {
        Transform t = Host.Find("Canvas/ABTopDownloadsDlg/Scroll/" + panel).transform;
        return Enumerable.Range(0, t.childCount).Select(t.GetChild)
            .Select(i => string.Join(" ", new[] { "Rank", "Name", "Hot" }.Select(n => i.Find(n).GetComponent<Text>().text))).ToArray();
    }

    [Fact]
    public void TopDownloadsListExtraCarsAndLevelsByHotNumWithTabs()
    {
        EnterGarage();

        Do("Canvas commonClick Btn-AB_Top");

        Assert.True(Active("Canvas/ABTopDownloadsDlg"));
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
        PlayerPrefs.SetInt(".loginDay", 8);
        PlayerPrefs.SetString(".loginDate", DateTime.Today.AddDays(-1).ToString());

        Host.Restart();

        Assert.True(LocalDB.hasLoginReward);
        Assert.Equal(1, LocalDB.loginDay);
    }
}
