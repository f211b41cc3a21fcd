/*
 * Plays the garage-to-race flow: picking a region 0 match, the sale dialog that opens when the
 * current car doesn't fit the match, with its buy, decline, pay, trial and test-drive paths, the
 * loading screen's tap, and the return from the guide race. Each test checks scene names, unlocked
 * cars, currencies and the SDK's logged calls.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : GameTest
{
    const string Sale = "Canvas/CarSaleDlg";

    /// <summary>From the car list to region 0's match list, that row selected.</summary>
    static void PickMatch(int row)
    {
        Do("Canvas OnNext");
        Wait(1);
        Do("Canvas/SelectLevel/Panel/Panel/LevelItem0 onClick");
        Wait(1);
        Do("Canvas/SelectMatch/Panel/MatchList/Content/MatchListItem(Clone)[" + row + "] OnPointerClick");
    }

    static void RaceNow(int row)
    {
        PickMatch(row);
        Do("Canvas OnRaceNow");
    }

    static string CarName()
    {
        return TextAt("Canvas/Garage/CarInfo/CarTitle/Name");
    }

    static string Player(int slot, string text)
    {
        return TextAt("LoadingCanvas/Loading/Player/Player" + slot + "/" + text);
    }

    [Fact]
    public void RaceNowLoadsTheMatchWithTheRacersAndTheTapStartsItOnce()
    {
        EnterGarage();
        RaceNow(1);
        // Race now first shows the ad panel; the ADbox reward sets fullNitroStart only after a
        // second, and the flag carries into the race.
        Assert.True(Active("Canvas/AdToolPanel"));
        Do("Canvas commonClick ADbox");
        Assert.False(XGlobal.fullNitroStart);
        Wait(1);
        Assert.True(XGlobal.fullNitroStart);

        Do("Canvas startRacing");
        Wait(1);

        // Row 1 loads LV1_02_City; the three rivals have names that are neither blank nor You, and
        // the player is in slot 3.
        Assert.Equal("LV1_02_City", Application.loadedLevelName);
        Assert.True(XGlobal.fullNitroStart);
        for (int i = 0; i < 3; i++)
            Assert.DoesNotMatch("^ *$|^You$", Player(i, "Name"));
        Assert.Equal("You", Player(3, "Name"));
        Assert.Equal("Mini", Player(3, "Car"));
        Assert.True(Active("LoadingCanvas"));
        // A long RaceStart clip is still playing when every other (1 s) sound has ended.
        AudioPlayer.instance.clips[AudioPlayer.soundNames.IndexOf("RaceStart")] = AudioClip.Create("RaceStart", 44100 * 9, 1, 44100, false);

        // The tap is sent twice, once through Do and once directly, yet ShowBanner(4) is logged
        // only once. The 9 s clip is still playing after 2 s.
        Do("LoadingCanvas OnTap");
        Get<UILoading>("LoadingCanvas").OnTap();
        Wait(2);

        Assert.False(Active("LoadingCanvas"));
        Assert.Contains(AudioPlayer.instance.GetComponents<AudioSource>(), s => s.isPlaying);
        Assert.Single(RiseSdk.Instance.Calls, "ShowBanner(4)");
    }

    [Fact]
    public void BackToTheGarageAfterTheGuideRaceShowsTheCarListAndGivesTheWeekCar()
    {
        Wait(9);
        // The week car is the last login-reward entry, looked up by name to get its index.
        int weekCar = LocalDB.XgameGetCarIdbyName(Get<LoginRewardDlg>("Canvas/LoginRewardDlg").rewardSet.Last().carName);
        Do("Canvas/MainMenu onStart");
        Wait(1);
        Do("LoadingCanvas OnTap");
        Assert.Equal(XGlobal.XReadOnly.GUIDE_SCENE, Application.loadedLevelName);
        Assert.False(LocalDB.isCarUnlocked(weekCar));
        LocalDB.updateCurCarIdx(3);
        // After the first-start time is moved eight days back (8 × 86400 seconds), the return to
        // the garage unlocks the week car.
        PlayerPrefs.SetString("FirstT", (LocalDB.getFirstStartTime() - 8 * 86400).ToString());

        // Coming back from the guide race opens the car list, clears the forced guide and resets
        // the chosen car from 3 to 0.
        UILoading.LoadGarageLevel("Garage");
        Wait(1);

        Assert.Equal("Garage", Application.loadedLevelName);
        Assert.True(Active("Canvas/Garage"));
        Assert.Equal("Mini", CarName());
        Assert.False(Active("Canvas/MainMenu"));
        Assert.False(Active("LoadingCanvas"));
        Assert.False(LocalDB.hasForceGuide);
        Assert.Equal(0, LocalDB.curCarIdx);
        Assert.True(LocalDB.isCarUnlocked(weekCar));
    }

    [Fact]
    public void RaceNowWithoutTheMatchCarOffersItAndOnlyCarBuysIt()
    {
        EnterGarage();
        // Row 2 needs a car the player lacks, so race now opens the sale dialog at 5000 instead of
        // the ad panel.
        RaceNow(2);

        Assert.True(Active(Sale));
        Assert.False(Active("Canvas/AdToolPanel"));
        Assert.Equal("Mustang", CarName());
        Assert.Equal("5000", TextAt(Sale + "/OnlyCarPanel/PriceAfter"));

        // From -900000 the 5000 price is still taken, leaving -905000 in the store and the top
        // bar. Car 3 unlocks and race now proceeds with it.
        LocalDB.gold = -900000;
        Do(Sale + " commonClick OnlyCar");
        Wait(1);

        Assert.Equal(-905000, LocalDB.gold);
        Assert.Equal("-905000", TextAt("Canvas/TOP/Gold/Text"));
        Assert.True(LocalDB.isCarUnlocked(3));
        Assert.False(Active(Sale));
        Assert.True(Active("Canvas/Garage/OperateCarList/MenuList"));
        Do("Canvas OnRaceNow");
        Assert.True(Active("Canvas/AdToolPanel"));
        Assert.Equal(3, LocalDB.curCarIdx);
    }

    [Fact]
    public void NotBuyGoesBackToTheCarListWithTheCarStillLocked()
    {
        EnterGarage();
        RaceNow(2);

        // Declining shows the locked-car panel and leaves car 0 chosen.
        Do(Sale + " commonClick Btn-NotBuy");
        Wait(1);

        Assert.False(Active(Sale));
        Assert.True(Active("Canvas/Garage/OperateCarList/CarLocked"));
        Assert.False(LocalDB.isCarUnlocked(3));
        Assert.Equal(0, LocalDB.curCarIdx);
    }

    [Fact]
    public void LevelCarGoesBackToTheGarageThenBillsTheRegionSaleCar()
    {
        EnterGarage();
        RaceNow(2);
        // With paid set, LevelCar closes the dialog at once but logs Pay(15) only after a short
        // wait, and then car 3 is unlocked.
        RiseSdk.Instance.SetPaid(true);

        Do(Sale + " commonClick LevelCar");
        Assert.False(Active(Sale));
        Assert.DoesNotContain("Pay(15)", RiseSdk.Instance.Calls);
        Wait(0.2f);

        Assert.Contains("Pay(15)", RiseSdk.Instance.Calls);
        Assert.True(LocalDB.isCarUnlocked(3));
    }

    [Fact]
    public void FreeTrialCarFromTheSaleRacesWithThatCar()
    {
        EnterGarage();
        RaceNow(2);

        // The free trial shows a reward ad and selects car 3 without unlocking it; that car races
        // in slot 1 on LV1_03_City.
        Do(Sale + " onGetFreeTrialCar");

        Assert.Contains("ShowRewardAd(100)", RiseSdk.Instance.Calls);
        Assert.True(Active("Canvas/AdToolPanel"));
        Assert.Equal(3, LocalDB.curCarIdx);
        Assert.False(LocalDB.isCarUnlocked(3));
        Do("Canvas startRacing");
        Wait(1);
        Assert.Equal("LV1_03_City", Application.loadedLevelName);
        Assert.Equal("Mustang", Player(1, "Car"));
    }

    [Fact]
    public void TestDriveSaleAfterTheRaceChargesEightyPercentOfTheShownPrice()
    {
        EnterGarage();
        // Row 3 selects car 6 itself. After the race, the test-drive sale shows 100 and charges
        // 80%: -928000 - 80 = -928080.
        RaceNow(3);
        Assert.Equal(6, LocalDB.curCarIdx);
        Do("Canvas startRacing");
        Wait(1);
        UILoading.LoadGarageLevel("Garage");
        Wait(1);

        MsgFacade.sendMsg(MsgFacade.MsgType.ShowCarSaleDlg, CarSaleDlg.CarSaleFrom.TestDrive);

        Assert.Equal("911", CarName());
        Assert.Equal("100", TextAt(Sale + "/TestDrivePanel/PriceBefore"));
        Assert.Equal("80", TextAt(Sale + "/TestDrivePanel/PriceAfter"));
        LocalDB.diamond = -928000;
        Do(Sale + " commonClick TestCar");
        Assert.Equal(-928080, LocalDB.diamond);
        Assert.True(LocalDB.isCarUnlocked(6));
    }

    [Fact]
    public void WornCurrentCarIsNotTakenForARangeMatch()
    {
        EnterGarage();
        // Car 0's maintenance count is cut by 100, so race now switches to the unlocked car 1.
        // Once car 1 is worn too, the ad panel stays closed and car 1 stays chosen.
        LocalDB.updateCarUnlocked(1, true);
        PickMatch(1);
        LocalDB.updateCarReducedMaintainNum(0, 100);

        Do("Canvas OnRaceNow");

        Assert.True(Active("Canvas/AdToolPanel"));
        Assert.Equal(1, LocalDB.curCarIdx);
        Do("escape");
        Wait(1);
        Do("Canvas/SelectMatch/Panel/MatchList/Content/MatchListItem(Clone)[1] OnPointerClick");
        LocalDB.updateCarReducedMaintainNum(1, 100);
        Do("Canvas OnRaceNow");
        Assert.False(Active("Canvas/AdToolPanel"));
        Assert.Equal("Civic", CarName());
        Assert.Equal(1, LocalDB.curCarIdx);
    }
}
