/*
 * Drives the garage's paint, rate-prompt and CD-key dialogs through the test host and checks the
 * currencies, car colour, mission progress and dialog states they leave behind.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MendTests : GameTest
{
    const string CdKey = "Canvas/CDKeyDlg";

    /// <summary>
    /// Taps the i-th swatch in the garage paint list; CarColor reads i back as the stored colour
    /// index.
    /// </summary>
    static void PickColor(int i)
    {
        Do("Canvas/Garage/OperateColor/CarColors/PaintListItem(Clone)[" + i + "] OnPointerClick");
    }

    static int CarColor()
    {
        return LocalDB.getCarCurSTATE(0, LocalDB.UpStateCar.COLOR);
    }

    [Fact]
    public void PaintingALockedColourTakesTwoDiamondsOrAnAdElseOpensTheShop()
    {
        EnterGarage();
        Do("Canvas OnOperateColor");
        // Colour 3 costs 2 diamonds, so 10 becomes 8, and the car's colour data and PaintCar
        // mission progress change with it.
        LocalDB.diamond = 10;

        PickColor(3);
        Assert.Equal("2", TextAt("Canvas/Garage/OperateColor/Icon/Price"));
        Do("Canvas onPaintColor");

        Assert.Equal(8, LocalDB.diamond);
        Assert.Equal(3, CarColor());
        Assert.Equal(XGlobal.instance.carColors[3], XUser.instance.GetCarData(0).color);
        Assert.Equal(1, LocalDB.getMissionProgress(XGameConfigs.MissionType.PaintCar, MissionDlg.ContentType.Task, 2));

        // The ad route gives colour 5 without spending diamonds and keeps it unlocked.
        PickColor(5);
        Do("Canvas onGetFreeColor");
        Assert.Equal(8, LocalDB.diamond);
        Assert.Equal(5, CarColor());
        Assert.True(LocalDB.isCarStateUnlocked(0, 5, LocalDB.UpStateCar.COLOR));

        // One diamond is below the price of 2, so paint opens the shop and the car keeps colour 5
        // both in storage and in its colour data.
        LocalDB.diamond = 1;
        PickColor(4);
        Do("Canvas onPaintColor");
        Assert.True(Active("Canvas/ShopDlg"));
        Assert.Equal(1, LocalDB.diamond);
        Assert.Equal(5, CarColor());
        Assert.Equal(XGlobal.instance.carColors[5], XUser.instance.GetCarData(0).color);
    }

    /// <summary>Into the region list and back: the garage state is entered again.</summary>
    static void ReenterGarage()
    {
        Do("Canvas OnNext");
        Wait(1);
        Do("escape");
        Wait(1);
    }

    [Fact]
    public void RatePromptShowsOnceAfterAGoodRaceUntilRated()
    {
        EnterGarage();
        // With the happy flag set, the next garage entry shows the rate prompt; a second entry
        // without setting the flag again shows nothing, and once a rating is recorded it stays
        // hidden even with the flag set.
        XGlobal.isPlayerHappy = true;

        ReenterGarage();
        Assert.True(Active("TipCanvas/RatePushTip"));
        Do("escape");
        Assert.False(Active("TipCanvas/RatePushTip"));
        ReenterGarage();
        Assert.False(Active("TipCanvas/RatePushTip"));

        LocalDB.updatePlayerRated(true);
        XGlobal.isPlayerHappy = true;
        ReenterGarage();
        Assert.False(Active("TipCanvas/RatePushTip"));
    }

    [Fact]
    public void CdKeyConfirmTakesOnlyLettersAndDigitsAndTheServerRefuses()
    {
        EnterGarage();
        Do("Canvas commonClick Btn-CDKEY");
        Wait(1);
        Assert.True(Active(CdKey));
        Button confirm = Get<Button>(CdKey + "/Confirm");
        InputField input = Get<InputField>(CdKey + "/Input");
        float gold = LocalDB.gold, diamond = LocalDB.diamond;

        // An empty key and one with a hyphen are not sent, so confirm stays usable.
        Do(CdKey + " commonClick Confirm");
        input.text = "ab-1";
        Do(CdKey + " commonClick Confirm");
        Assert.True(confirm.interactable);

        input.text = "ABC123";
        // A letters-and-digits key disables confirm for one second: still off after 0.8 s, back
        // after 0.2 s more. Gold and diamonds are unchanged because the server refuses the key.
        Do(CdKey + " commonClick Confirm");
        Assert.False(confirm.interactable);
        Wait(0.8f);
        Assert.False(confirm.interactable);
        Wait(0.2f);
        Assert.True(confirm.interactable);
        Assert.Equal(gold, LocalDB.gold);
        Assert.Equal(diamond, LocalDB.diamond);

        Do(CdKey + " commonClick FaceBook");
        Assert.Contains("https://www.facebook.com/ExampleRacingGamePage/", EngineHost.OpenedUrls);
        // Closing returns to the car list, and the dialog opens again from there.
        Do(CdKey + " commonClick Btn-Close");
        Wait(1);
        Assert.False(Active(CdKey));
        Assert.True(Active("Canvas/Garage/OperateCarList/MenuList"));
        Do("Canvas commonClick Btn-CDKEY");
        Assert.True(Active(CdKey));
    }
}
