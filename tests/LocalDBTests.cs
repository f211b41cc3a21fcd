using UnityEngine;
using Xunit;

public class LocalDBTests : GameTest
{
    static AudioSource[] AudioSources()
    {
        return Get<AudioPlayer>("AudioPlayer").GetComponents<AudioSource>();
    }

    [Fact]
    public void SettingsReachTheAudioPlayerAndPersistAcrossAStart()
    {
        LocalDB.updateMusicVol(0.04f);
        LocalDB.updateSoundVol(0.5f);
        LocalDB.saveAudioSet();
        LocalDB.updateShockState(false);
        LocalDB.updateBlurState(true);
        LocalDB.updateControlMode(LocalDB.ControlMode.Tilt);
        LocalDB.updateHighQuality(false);
        LocalDB.updateCamMode(2);

        Assert.True(AudioSources()[0].mute);
        Assert.False(AudioSources()[1].mute);

        Host.Restart();

        Assert.False(LocalDB.musicOn);
        Assert.Equal(0.04f, LocalDB.musicVolume);
        Assert.True(LocalDB.soundOn);
        Assert.Equal(0.5f, LocalDB.soundVolume);
        Assert.True(AudioSources()[0].mute);
        Assert.Equal(0.5f, AudioSources()[1].volume);
        Assert.False(LocalDB.shockState);
        Assert.True(LocalDB.blurState);
        Assert.Equal(LocalDB.ControlMode.Tilt, LocalDB.controlMode);
        Assert.False(LocalDB.isHightQuality());
        Assert.Equal(2, LocalDB.camMode);
    }

    [Fact]
    public void VolumeBelowFiveHundredthsTurnsItsChannelOff()
    {
        LocalDB.updateMusicVol(0.049f);
        LocalDB.updateSoundVol(0.049f);
        Assert.False(LocalDB.musicOn);
        Assert.False(LocalDB.soundOn);

        LocalDB.updateMusicVol(0.05f);
        LocalDB.updateSoundVol(0.05f);
        Assert.True(LocalDB.musicOn);
        Assert.True(LocalDB.soundOn);
    }

    [Fact]
    public void DownloadRecordsFollowTheFilesOnDisk()
    {
        Wait(9);
        LocalDB.updateCurLevelState(-1);
        LocalDB.updateCurLevelState(1);
        LocalDB.updateCurLevelState(3);
        LocalDB.updateCurLevelState(3);

        Assert.False(LocalDB.getCurLevelstate(0));
        Assert.True(LocalDB.getCurLevelstate(1));
        Assert.False(LocalDB.getCurLevelstate(2));
        Assert.True(LocalDB.getCurLevelstate(3));

        Assert.False(LocalDB.IsAbfileExit(1));
        Assert.False(LocalDB.getCurLevelstate(1));
        Assert.True(LocalDB.getCurLevelstate(3));

        Assert.Equal("0", LocalDB.GetLevelVersion(2));
        LocalDB.UpDateLevelVersion(2, "3");
        Assert.Equal("3", LocalDB.GetLevelVersion(2));

        Assert.False(LocalDB.GetAB_car("Veneno"));
        LocalDB.UpDateAB_car("Veneno", true);
        Assert.True(LocalDB.GetAB_car("Veneno"));
        Assert.False(LocalDB.IsAbfileAB_carExist(14));
        Assert.False(LocalDB.GetAB_car("Veneno"));
    }

    [Fact]
    public void StarsOnlyGrowAndUnlockTheNextRegionAtItsCount()
    {
        Wait(9);
        LocalDB.updateSubLevelStar(0, 0, 3);
        LocalDB.updateSubLevelStar(0, 0, 1);
        LocalDB.updateSubLevelStar(0, 1, 1);
        LocalDB.updateSubLevelStar(0, 1, 2);

        Assert.Equal(3, LocalDB.getSubLevelStar(0, 0));
        Assert.Equal(2, LocalDB.getSubLevelStar(0, 1));
        Assert.Equal(5, LocalDB.totalStar);
        Assert.Equal(5, LocalDB.getBigLevelStar(0));
        Assert.False(LocalDB.isBigLevelUnlocked(1));

        LocalDB.updateSubLevelStar(0, 2, 1);

        Assert.True(LocalDB.isBigLevelUnlocked(1));
        Assert.False(LocalDB.isBigLevelUnlocked(2));
        Assert.Equal(1, LocalDB.getCurMaxBigLv());
    }

    [Fact]
    public void BestTimeKeepsTheLowerTimeButTheHigherInElimination()
    {
        Wait(9);
        XGameConfigs.Match[] matches = XGameConfigs.instance.matchLevels[0].matches;
        XGlobal.instance.curCfgMatch = matches[0];
        LocalDB.updateLevelBestTime(0, 0, 80);
        LocalDB.updateLevelBestTime(0, 0, 90);
        Assert.Equal(80, LocalDB.getLevelBestTime(0, 0));
        LocalDB.updateLevelBestTime(0, 0, 70);
        Assert.Equal(70, LocalDB.getLevelBestTime(0, 0));

        XGlobal.instance.curCfgMatch = matches[1];
        Assert.Equal(XGameConfigs.MatchType.Elimination, matches[1].type);
        LocalDB.updateLevelBestTime(0, 1, 20);
        LocalDB.updateLevelBestTime(0, 1, 15);
        Assert.Equal(20, LocalDB.getLevelBestTime(0, 1));
        LocalDB.updateLevelBestTime(0, 1, 25);
        Assert.Equal(25, LocalDB.getLevelBestTime(0, 1));
    }

    [Fact]
    public void ExtraDataIsStoredOnlyForAHigherVersion()
    {
        LocalDB.updateExtraDataVersion(1);
        Wait(9);

        Assert.Equal(4, XGameConfigs.instance.matchLevels.Count);
        Assert.Equal("", PlayerPrefs.GetString("ExtDt", ""));

        LocalDB.updateExtraDataVersion(0);
        Host.Restart();
        Wait(9);

        Assert.Equal(1, LocalDB.getExtraDataVersion());
        Assert.Equal(RiseSdk.Instance.GetExtraData(), PlayerPrefs.GetString("ExtDt", ""));
    }
}
