/*
 * Checks the settings and login-reward dialogs, mostly across host restarts: slider and toggle
 * values that return, a daily claim that holds under an Arabic culture, a day-three car given
 * once, and a driver name trimmed of spaces.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : GameTest
{
    const string Setting = "Canvas/SettingDlg/";

    /// <summary>From the main menu of a first start into the garage, where the daily reward pops up.</summary>
    static void EnterGarageUnclaimed()
    {
        Wait(9);
        LocalDB.updateForceGuide(false);
        Do("Canvas/MainMenu onStart");
        Wait(0.3f);
    }

    [Fact]
    public void SettingsDialogStoresItsControlsAndShowsThemAfterARestart()
    {
        Wait(9);
        Do("Canvas/MainMenu onSetting");
        Do(Setting + "Music set_value 0.3");
        Do(Setting + "Sound set_value 0.04");
        // Each listed toggle is clicked once. After the restart, Shake and HighQuality read off,
        // Blur, Tilt and Cam2 read on, and Touch and Cam0 read off.
        foreach (string toggle in new[] { "Shake", "Blur", "HighQuality", "Control/Tilt", "Camera/Cam2" })
            Do(Setting + toggle + " OnPointerClick");
        Do("Canvas/SettingDlg commonClick Btn-Close");
        Assert.False(Active("Canvas/SettingDlg"));

        Host.Restart();
        Wait(9);
        Do("Canvas/MainMenu onSetting");

        Assert.Equal(0.3f, Get<Slider>(Setting + "Music").value);
        Assert.Equal(0.04f, Get<Slider>(Setting + "Sound").value);
        Assert.False(Get<Toggle>(Setting + "Shake").isOn);
        Assert.True(Get<Toggle>(Setting + "Blur").isOn);
        Assert.False(Get<Toggle>(Setting + "HighQuality").isOn);
        Assert.True(Get<Toggle>(Setting + "Control/Tilt").isOn);
        Assert.False(Get<Toggle>(Setting + "Control/Touch").isOn);
        Assert.True(Get<Toggle>(Setting + "Camera/Cam2").isOn);
        Assert.False(Get<Toggle>(Setting + "Camera/Cam0").isOn);
        // Of the audio player's sources, the first stays unmuted and the second is muted.
        AudioSource[] sources = Get<AudioPlayer>("AudioPlayer").GetComponents<AudioSource>();
        Assert.False(sources[0].mute);
        Assert.True(sources[1].mute);
    }

    [Fact]
    public void ClaimClosesTheDailyRewardUntilTomorrowInAnyLanguage()
    {
        CultureInfo language = CultureInfo.CurrentCulture;
        // The host starts under ar-SA and the claim must still advance loginDay to 2; finally
        // restores the old culture for later tests.
        CultureInfo.CurrentCulture = new CultureInfo("ar-SA");
        try
        {
            Host.Start(dataPath);
            EnterGarageUnclaimed();
            Assert.True(Active("Canvas/LoginRewardDlg/Days/Day1/Today"));
            Do("Canvas/LoginRewardDlg commonClick Claim");
        }
        finally
        {
            CultureInfo.CurrentCulture = language;
        }
        Assert.False(Active("Canvas/LoginRewardDlg"));
        Assert.Equal(2, LocalDB.loginDay);

        Wait(0.3f);
        Do("escape");
        // Btn-AD2 reopens the dialog with day 1 still marked today, and escape closes it. After a
        // restart no reward is due.
        Do("Canvas commonClick Btn-AD2");
        Wait(0.5f);
        Assert.True(Active("Canvas/LoginRewardDlg/Days/Day1/Today"));
        Do("escape");
        Wait(1);
        Assert.False(Active("Canvas/LoginRewardDlg"));

        Host.Restart();
        Assert.False(LocalDB.hasLoginReward);
    }

    [Fact]
    public void DayThreeClaimGivesItsCarOnce()
    {
        string car = XGameConfigs.instance.cars[XGlobal.XReadOnly.LOGIN_DAY_3_CAR].name;
        for (int claim = 0; claim < 2; claim++)
        {
            // Each pass resets the day, the date and the car lock before restarting, yet only the
            // first claim unlocks the car and shows the tip.
            PlayerPrefs.SetInt(".loginDay", 3);
            PlayerPrefs.SetString(".loginDate", DateTime.Today.AddDays(-1).ToString());
            LocalDB.setcar_unlocked(car, false);
            Host.Restart();
            EnterGarageUnclaimed();
            Assert.Equal(car, TextAt("Canvas/LoginRewardDlg/Days/Day3/Car"));
            Do("Canvas/LoginRewardDlg commonClick Claim");

            Assert.Equal(claim == 0, LocalDB.isCarUnlockedbyName(car));
            Assert.Equal(claim == 0, Active("TipCanvas/GetCarTip"));
        }
    }

    [Fact]
    public void DriverInfoShowsTheTrimmedNameSubmittedAfterTheClaim()
    {
        EnterGarageUnclaimed();
        Do("Canvas/LoginRewardDlg commonClick Claim");
        Wait(0.3f);
        InputField input = Get<InputField>("Canvas/ChangeNameDlg/Input");
        // An all-space name is refused and the dialog stays open; " Ace " is stored as "Ace".
        input.text = "   ";
        Do("Canvas/ChangeNameDlg commonClick Submit");
        Assert.True(Active("Canvas/ChangeNameDlg"));

        input.text = " Ace ";
        Do("Canvas/ChangeNameDlg commonClick Submit");
        Assert.False(Active("Canvas/ChangeNameDlg"));
        Do("Canvas onDriverInfo");
        Assert.Equal("Ace", TextAt("Canvas/DriverInfo/Name"));
    }
}
