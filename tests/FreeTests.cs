/*
 * Tests the garage's free rewards: the free gold and diamond buttons of FreeCoinDlg with the wait
 * after a claim, and the free repair that MaintainDlg offers for a worn car.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FreeTests : GameTest
{
    const string Menu = "Canvas/Garage/OperateCarList/";
    const string Gold = "Canvas/FreeCoinDlg/Btn-Gold";

    [Fact]
    public void FreeGoldAndDiamondButtonsPayCloseTheDialogAndWaitOutTheirInterval()
    {
        EnterGarage();
        float gold = LocalDB.gold, diamond = LocalDB.diamond;

        Do("Canvas onFreeGold");
        Assert.True(Get<Button>(Gold).interactable);
        Do("Canvas/FreeCoinDlg commonClick Btn-Gold");
        Assert.Equal(gold + 300, PlayerPrefs.GetFloat("Gold"));
        Assert.False(Active("Canvas/FreeCoinDlg"));
        Assert.True(Active(Menu + "Btn-Next"));

        Do("Canvas onFreeGold");
        Assert.False(Get<Button>(Gold).interactable);
        // The button text is the remaining seconds followed by "s". Right after a claim, it must
        // be within one second of the full interval.
        Assert.InRange(int.Parse(TextAt(Gold + "/Text").TrimEnd('s')), XGlobal.XReadOnly.FREE_COIN_INTERVAL - 1, XGlobal.XReadOnly.FREE_COIN_INTERVAL);
        Do("Canvas/FreeCoinDlg commonClick Btn-Diamond");
        Assert.Equal(diamond + 2, LocalDB.diamond);
        Assert.False(Active("Canvas/FreeCoinDlg"));

        // Moving the stored start time back by one whole interval ends the wait, so after a
        // restart the gold button is free again.
        PlayerPrefs.SetString("CTimeFree", "" + (LocalDB.getFreeCoinStartTime() - XGlobal.XReadOnly.FREE_COIN_INTERVAL));
        Host.Restart();
        EnterGarage();
        Do("Canvas onFreeGold");
        Assert.True(Get<Button>(Gold).interactable);
        Assert.Equal("FREE", TextAt(Gold + "/Text"));
    }

    [Fact]
    public void FreeRepairButtonOfMaintainDlgLetsAWornCarRaceAndIsGoneAfter()
    {
        // A reduced-maintain count of 100 on the first car shows as 100% wear and sets the
        // NeedsMaintain mark.
        LocalDB.updateCarReducedMaintainNum(0, 100);
        EnterGarage();
        Assert.True(Active(Menu + "NeedsMaintain"));

        Do("Canvas OnOperateMaintain");
        Assert.Equal("100%", TextAt("Canvas/MaintainDlg/Wear"));
        Do("Canvas/MaintainDlg commonClick Btn-FreeRepair");
        Assert.Equal("0%", TextAt("Canvas/MaintainDlg/Wear"));
        Assert.False(Active("Canvas/MaintainDlg/Btn-FreeRepair"));
        Do("escape");

        Assert.False(Active(Menu + "NeedsMaintain"));
        Do("Canvas OnRaceNow");
        Assert.True(Active("Canvas/AdToolPanel"));
    }
}
