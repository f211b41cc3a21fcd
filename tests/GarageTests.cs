/*
 * Tests the garage screen. They cover browsing cars left and right with wrap-around, locked,
 * asset-bundle and worn cars, the turntable's idle spin and drag, and buying with gold, with
 * diamonds and with the VIP discount. They also cover single and full upgrades and stepping back
 * with escape. Each test enters the car list through EnterGarage, acts through Do commands on the
 * Canvas or direct calls, and checks UI texts and active flags, LocalDB values and achievement
 * progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class GarageTests : GameTest
{
    const string Info = "Canvas/Garage/CarInfo/";
    const string Menu = "Canvas/Garage/OperateCarList/";
    const string Upgrades = "Canvas/Garage/OperateUpgrade/UpgradeList/";
    const string Stats = "Canvas/Garage/CarArgument/";

    static XGameConfigs Cfg => XGameConfigs.instance;

    /// <summary>
    /// Reads the progress of the achievement mission of the given type, found through that type's
    /// achievement index.
    /// </summary>
    static int Achieved(XGameConfigs.MissionType type) => LocalDB.getMissionProgress(type,
        MissionDlg.ContentType.Achieve, XGlobal.instance.getAchieveMissionTypeIdx(type));

    /// <summary>
    /// Gives the signed turn from one angle to another, folded into [-180, 180). For example, from
    /// 350 to 10: -340 % 360 = -340, plus 540 is 200, % 360 is 200, minus 180 gives 20.
    /// </summary>
    static float Turned(float from, float to) => ((to - from) % 360 + 540) % 360 - 180;

    [Fact]
    public void OnLeftFromTheFirstCarShowsTheLastAbCarAndOnRightWrapsToTheFirst()
    {
        EnterGarage();
        Do("Canvas OnLeft");
        Wait(1);

        // Going left from the first car wraps to the last one, car 17 of 17. It is an asset-bundle
        // car whose lock offers DOWNLOAD and hides the menu and the Next button.
        Assert.Equal("Lykan", TextAt(Info + "CarTitle/Name"));
        Assert.Equal("17/17", TextAt(Info + "CarIndex"));
        Assert.True(Active(Info + "AB_CarLocked"));
        Assert.Equal("DOWNLOAD", TextAt(Info + "AB_CarLocked/CarLocked/Btn-Buy/Text"));
        Assert.False(Active(Menu + "MenuList"));
        Assert.False(Active(Menu + "Btn-Next"));

        // Once the SDK reports Lykan's app as installed, going right wraps to the first car, and
        // Lykan's lock button later reads OPEN.
        RiseSdk.Instance.SetAppInstalled("com.example.racing.lykan", true);
        Do("Canvas OnRight");
        Wait(1);
        Assert.Equal("Mini", TextAt(Info + "CarTitle/Name"));
        Assert.Equal("1/17", TextAt(Info + "CarIndex"));
        Assert.False(Active(Info + "AB_CarLocked"));
        Assert.Equal("436.5", TextAt(Stats + "BG-CarValue/Lab-Value"));

        Do("Canvas OnLeft");
        Wait(1);
        Assert.Equal("OPEN", TextAt(Info + "AB_CarLocked/CarLocked/Btn-Buy/Text"));
    }

    [Fact]
    public void ALockedCarShowsItsStatsAndPriceInsteadOfTheMenuAndAHalfWornOneItsMaintainMark()
    {
        EnterGarage();
        Do("Canvas OnRight");
        Wait(1);

        Assert.Equal("Golf", TextAt(Info + "CarTitle/Name"));
        Assert.Equal("2/17", TextAt(Info + "CarIndex"));
        // Golf, the second car, shows range D and its stats. Its price text is the unlock price
        // cut to an int, with the gold icon instead of the menu.
        Assert.Equal("Range-D", Get<Image>(Info + "CarTitle/Range").sprite.name);
        Assert.Equal("190km/h", TextAt(Stats + "TopSpeed/Text-Num"));
        Assert.Equal("6.25s", TextAt(Stats + "Acc/Text-Num"));
        Assert.Equal("220km/h", TextAt(Stats + "NosSpeed/Text-Num"));
        Assert.Equal("45Ss", TextAt(Stats + "Handle/Text-Num"));
        Assert.Equal("" + (int)Cfg.cars[1].unlockPrice.price, TextAt(Menu + "CarLocked/Text"));
        Assert.True(Active(Menu + "CarLocked/Icon-Gold"));
        Assert.False(Active(Menu + "MenuList"));

        // A wear of 60 on the first car shows the maintain badge but not the NeedsMaintain mark,
        // and the Next button stays available.
        LocalDB.updateCarReducedMaintainNum(0, 60);
        Do("Canvas OnLeft");
        Wait(1);
        Assert.True(Active(Menu + "MenuList"));
        Assert.False(Active(Menu + "CarLocked"));
        Assert.True(Active(Menu + "MenuList/Btn-Maintain/New"));
        Assert.True(Active(Menu + "Btn-Next"));
        Assert.False(Active(Menu + "NeedsMaintain"));
    }

    [Fact]
    public void TheTurntableTurnsAtTheMinimumSpeedAndADragTurnsItAndSetsTheReleaseSpeed()
    {
        EnterGarage();
        Transform table = Host.Find("GarageRoot/CarRoot").transform;
        float y = table.eulerAngles.y;
        Wait(1);
        // With no input, one second of game time must turn the table by 0.3 rad, about 17.19
        // degrees, equal after rounding to whole degrees.
        Assert.Equal(0.3f * Mathf.Rad2Deg, Turned(y, table.eulerAngles.y), 0);

        EventTrigger region = Get<EventTrigger>("Canvas/Garage/DragRegion");
        region.OnBeginDrag(new PointerEventData(null));
        // One frame runs between the drag's begin and sampling y. The drag and its end then follow
        // with no frame between them, so the asserted change comes from the drag alone.
        EngineHost.RunFrames(1);
        y = table.eulerAngles.y;
        region.OnDrag(new PointerEventData(null) { delta = new Vector2(-100, 0) });
        region.OnEndDrag(new PointerEventData(null));

        // A horizontal drag of -100 must turn the table by 30 degrees, checked to two decimals.
        Assert.Equal(30, Turned(y, table.eulerAngles.y), 2);
        // The release speed is those 30 degrees spread over one frame, in radians per second: 30 /
        // FrameTime * Deg2Rad.
        Assert.Equal(30 / EngineHost.FrameTime * Mathf.Deg2Rad, table.GetComponent<Rigidbody>().angularVelocity.y, 1);
    }

    [Fact]
    public void BuyingWithEnoughGoldUnlocksTheCarCountsItAndShowsTheGetCarTip()
    {
        EnterGarage();
        Do("Canvas OnRight");
        Wait(1);
        int owned = Achieved(XGameConfigs.MissionType.TotalCar);
        // Starting from 0, the balance after buying must be exactly minus the unlock price.
        LocalDB.gold = 0;

        Do("Canvas onBuyCar");

        Assert.True(LocalDB.isCarUnlocked(1));
        Assert.Equal(-Cfg.cars[1].unlockPrice.price, LocalDB.gold);
        Assert.True(Active("TipCanvas/GetCarTip"));
        Assert.Equal("Golf", TextAt("TipCanvas/GetCarTip/Image/Text"));
        Assert.Equal(owned + 1, Achieved(XGameConfigs.MissionType.TotalCar));
        // Golf is a range-D car, so the D-range car count must reach 2 after buying it.
        Assert.Equal(2, Achieved(XGameConfigs.MissionType.DRangeCar));
        Assert.True(Active(Menu + "MenuList"));
    }

    [Fact]
    public void BuyingWithTooLittleGoldOpensTheShopAndTheCarStaysLocked()
    {
        EnterGarage();
        Do("Canvas OnRight");
        Wait(1);

        Do("Canvas onBuyCar");

        Assert.True(Active("Canvas/ShopDlg"));
        Assert.False(LocalDB.isCarUnlocked(1));
        Assert.Equal(LocalDB.SALT, LocalDB.gold);
    }

    [Fact]
    public void TheVipDiscountLowersTheShownAndTheChargedPrice()
    {
        EnterGarage();
        LocalDB.updateVipLevel(0);
        Do("Canvas OnRight");
        Wait(1);
        // The expected price is the unlock price times (1 + carBuyOff) of VIP level 0, cut to an
        // int. For the price to be lower, carBuyOff must be negative, and the same value must be
        // both shown and charged.
        int price = (int)(Cfg.cars[1].unlockPrice.price * (1 + XGlobal.instance.vipSet[0].carBuyOff));
        Assert.Equal("" + price, TextAt(Menu + "CarLocked/Text"));
        LocalDB.gold = 0;

        Do("Canvas onBuyCar");

        Assert.True(LocalDB.isCarUnlocked(1));
        Assert.Equal(-price, LocalDB.gold);
    }

    [Fact]
    public void ADiamondPricedCarTakesDiamonds()
    {
        EnterGarage();
        // Car 6 is shown directly instead of by stepping through the list. It is priced in
        // diamonds, so only diamonds may be charged.
        Get<GarageScene>("Canvas").updateCurCar(6, true, false, false);
        Assert.True(Active(Menu + "CarLocked/Icon-Diamond"));
        LocalDB.gold = 0;
        LocalDB.diamond = 0;

        Do("Canvas onBuyCar");

        Assert.True(LocalDB.isCarUnlocked(6));
        Assert.Equal(-Cfg.cars[6].unlockPrice.price, LocalDB.diamond);
        Assert.Equal(0, LocalDB.gold);
    }

    [Fact]
    public void EachUpgradeRaisesOneLevelItsStatTextsAndTheCarData()
    {
        EnterGarage();
        Do("Canvas OnOperateUpgrade");
        LocalDB.gold = 0;

        // Indices 0 to 3 upgrade top speed, acceleration, nos speed and handling once each, as the
        // car data checks below show.
        for (int i = 0; i < 4; i++)
            Do("Canvas onUpgradeCar " + i);

        foreach (string stat in new[] { "Btn-TopSpeed", "Btn-Acc", "Btn-NosSpeed", "Btn-Handle" })
            Assert.Equal("2", TextAt(Upgrades + stat + "/Lab-Level"));
        // Lab-Before shows the current value (185) and Lab- After the next level's (190).
        // Acceleration goes from 6.375 s now to 6.25 s next.
        Assert.Equal("185", TextAt(Upgrades + "Btn-TopSpeed/Max/Lab-Before"));
        Assert.Equal("190", TextAt(Upgrades + "Btn-TopSpeed/Lab- After"));
        Assert.Equal("6.25", TextAt(Upgrades + "Btn-Acc/Lab- After"));
        Assert.Equal("185km/h", TextAt(Stats + "TopSpeed/Text-Num"));
        Assert.Equal("6.375s", TextAt(Stats + "Acc/Text-Num"));
        XGameConfigs.Car mini = Cfg.cars[0];
        XUser.CarData car = XUser.instance.GetCarData(0);
        Assert.Equal(mini.topSpeed + Cfg.topSpeedPerLevel, car.TopSpeed);
        Assert.Equal(mini.acc + Cfg.accPerLevel, car.Acc);
        Assert.Equal(mini.nosSpeed + Cfg.nosSpeedPerLevel, car.NosSpeed);
        Assert.Equal(mini.handle + Cfg.handlePerLevel, car.Handle);
        // The four first-level upgrades must cost four times the top-speed price in all.
        Assert.Equal(-4 * mini.upgradePrices[0].topSpeed, LocalDB.gold);
        Assert.Equal(4, Achieved(XGameConfigs.MissionType.UpgradeCar));
    }

    [Fact]
    public void FullUpgradeMaxesEveryStatCountsFullLevelCarAndAMaxedStatCostsNothing()
    {
        EnterGarage();
        Do("Canvas OnOperateUpgrade");
        LocalDB.gold = 0;

        Do("Canvas onUpgradeFull");

        Assert.True(XGlobal.instance.isCarUpgradeFull(0));
        Assert.Equal(-Cfg.cars[0].fullUpgradePrice.price, LocalDB.gold);
        Assert.Equal("Max", TextAt(Upgrades + "Btn-Handle/Lab- After"));
        Assert.False(Active(Upgrades + "Btn-Handle/Max"));
        Assert.False(Active("Canvas/Garage/OperateUpgrade/Btn-FullUpgrade"));
        Assert.Equal(1, Achieved(XGameConfigs.MissionType.FullLevelCar));
        // A full upgrade raises top speed by four levels' worth, which matches the level of 4
        // checked below.
        Assert.Equal(Cfg.cars[0].topSpeed + 4 * Cfg.topSpeedPerLevel, XUser.instance.GetCarData(0).TopSpeed);

        float gold = LocalDB.gold;
        // A stat already at its maximum must neither charge gold nor rise past level 4.
        Do("Canvas onUpgradeCar 0");
        Assert.Equal(gold, LocalDB.gold);
        Assert.Equal(4, LocalDB.getCarTopSpeedLevel(0));
    }

    [Fact]
    public void EscapeStepsBackFromPaintingPopupsMatchListAndRegionListToTheMainMenu()
    {
        EnterGarage();
        Do("Canvas OnOperateColor");
        Do("escape");
        Assert.False(Active("Canvas/Garage/OperateColor"));
        Assert.True(Active(Menu + "Btn-Next"));

        Do("Canvas commonClick BtnShop");
        Wait(1);
        Do("escape");
        Assert.False(Active("Canvas/ShopDlg"));
        Assert.True(Active("Canvas/Garage"));
        Wait(1);

        Do("Canvas OnNext");
        Wait(1);
        // onClickLevelBtn 0 opens the match list of the first entry, so escapes step back from
        // there.
        Do("Canvas/SelectLevel onClickLevelBtn 0");
        Wait(1);
        Do("escape");
        Assert.False(Active("Canvas/SelectMatch"));
        Assert.True(Active("Canvas/SelectLevel"));
        Wait(1);
        Do("escape");
        Assert.False(Active("Canvas/SelectLevel"));
        Assert.True(Active("Canvas/Garage"));
        Wait(1);
        Do("escape");
        Assert.False(Active("Canvas/Garage"));
        Assert.True(Active("Canvas/MainMenu"));
        // The escapes back to the main menu must not make the SDK's OnExit call; one more escape
        // on the menu does.
        Assert.DoesNotContain("OnExit()", RiseSdk.Instance.Calls);
        Do("escape");
        Assert.Contains("OnExit()", RiseSdk.Instance.Calls);
    }
}
