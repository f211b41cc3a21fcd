/*
 * Drives the shop and mission dialogs through UI clicks and checks the saved currencies, VIP state
 * and top-bar labels that result. The first test buys one pack with the SDK stub unpaid and then
 * paid, and then buys VIP. The second fills a daily task and an achievement and claims both.
 */
using Xunit;

public class ShopMissionTests : GameTest
{
    [Fact]
    public void UnpaidPackChangesNothingAndPaidPackAndVipButtonsAddDiamondsVipAndAdFree()
    {
        EnterGarage();
        Do("Canvas commonClick BtnShop");
        // Baseline taken after the shop opens; every later diamond assertion adds to it.
        float diamond = LocalDB.diamond;

        Do("Canvas/ShopDlg commonClick BuyDiamond12");
        Assert.Contains("Pay(1)", RiseSdk.Instance.Calls);
        Wait(0.2f);
        // The failed-billing event is only recorded after a short wait, so it is checked after
        // Wait; the unchanged balance shows that an unpaid purchase grants nothing.
        Assert.Contains("TrackEvent(FailedBilling, BillingId, 1)", RiseSdk.Instance.Calls);
        Assert.Equal(diamond, LocalDB.diamond);
        Assert.False(LocalDB.hasFreeAd);

        RiseSdk.Instance.SetPaid(true);
        Do("Canvas/ShopDlg commonClick BuyDiamond12");
        Assert.Equal(diamond + 12, LocalDB.diamond);
        Assert.True(LocalDB.hasFreeAd);

        Wait(0.5f);
        Do("escape");
        Do("Canvas commonClick vip");
        Assert.Equal("", TextAt("Canvas/ShopDlg/Tabs/Vip/VipLevel"));
        Do("Canvas/ShopDlg commonClick BuyVipNormal");
        // vipLv stays 0 while the label reads 1, and the bonus diamonds come from vipSet[0].
        Assert.Equal(0, LocalDB.vipLv);
        Assert.Equal("1", TextAt("Canvas/ShopDlg/Tabs/Vip/VipLevel"));
        Assert.Equal(diamond + 12 + XGlobal.instance.vipSet[0].extraGetDiamond, LocalDB.diamond);
        Assert.Equal("" + LocalDB.diamond, TextAt("Canvas/TOP/Diamond/Text"));
    }

    [Fact]
    public void ClaimPaysTheRewardVipRaisedAndClearsTheNewMark()
    {
        EnterGarage();
        // Three TotalStar for the task and thirty for the achievement give the 3/3 progress
        // checked below.
        XGlobal.instance.updateTask(XGameConfigs.MissionType.TotalStar, 3);
        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.TotalStar, 30);
        Do("Canvas commonClick BtnMission");
        string task = "Canvas/MissionDlg/Task/Content/MissionItem(Clone)[1]/";
        int achieve = XGlobal.instance.getAchieveMissionTypeIdx(XGameConfigs.MissionType.TotalStar);
        Assert.Equal("3/3", TextAt(task + "Progress"));
        Assert.True(Host.Find("Canvas/Garage/OperateCarList/Others/BtnMission/New").activeSelf);
        float gold = LocalDB.gold;

        Do("Canvas/MissionDlg commonClick " + task + "Claim");
        Assert.Equal(gold + XGameConfigs.instance.dailyTasks[1].rewardGold, LocalDB.gold);
        Assert.False(Active(task + "Claim"));
        Assert.Equal("" + LocalDB.gold, TextAt("Canvas/TOP/Gold/Text"));

        LocalDB.vipLv = 0;
        Do("Canvas/MissionDlg commonClick Canvas/MissionDlg/Achieve/Content/MissionItem(Clone)[" + achieve + "]/Claim");
        // Gold adds up across both claims; the expected value uses vipSet[0] to match vipLv 0, and
        // the (int) cast drops any fraction of the boosted achievement reward.
        Assert.Equal(gold + XGameConfigs.instance.dailyTasks[1].rewardGold
            + (int)(XGameConfigs.instance.achievements[achieve].rewardGold * (1 + XGlobal.instance.vipSet[0].achievementReward)), LocalDB.gold);
        Assert.Equal(0, XGlobal.missionRewardNoGettedCount);
        Assert.False(Host.Find("Canvas/Garage/OperateCarList/Others/BtnMission/New").activeSelf);
    }
}
