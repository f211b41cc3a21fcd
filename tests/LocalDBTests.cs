/*
 * Checks LocalDB's stored records against the game's rules: download flags dropped once their
 * bundle file is found missing, level versions and car-bundle flags, stars that never go down and
 * add up into region totals, best times kept by match type, and extra data saved only when its
 * version rises.
 */
using UnityEngine;
using Xunit;

public class LocalDBTests : GameTest
{
    [Fact]
    public void DownloadRecordsFollowTheFilesOnDisk()
    {
        Wait(9);
        // Index -1 is passed along with the others, but only 1 and 3 are expected to read as set;
        // writing 3 twice leaves it set.
        LocalDB.updateCurLevelState(-1);
        LocalDB.updateCurLevelState(1);
        LocalDB.updateCurLevelState(3);
        LocalDB.updateCurLevelState(3);

        Assert.False(LocalDB.getCurLevelstate(0));
        Assert.True(LocalDB.getCurLevelstate(1));
        Assert.False(LocalDB.getCurLevelstate(2));
        Assert.True(LocalDB.getCurLevelstate(3));

        // Once IsAbfileExit(1) finds no file, level 1 reads as not downloaded, while level 3,
        // which is not checked, keeps its flag.
        Assert.False(LocalDB.IsAbfileExit(1));
        Assert.False(LocalDB.getCurLevelstate(1));
        Assert.True(LocalDB.getCurLevelstate(3));

        Assert.Equal("0", LocalDB.GetLevelVersion(2));
        LocalDB.UpDateLevelVersion(2, "3");
        Assert.Equal("3", LocalDB.GetLevelVersion(2));

        Assert.False(LocalDB.GetAB_car("Veneno"));
        LocalDB.UpDateAB_car("Veneno", true);
        Assert.True(LocalDB.GetAB_car("Veneno"));
        // Checking bundle 14 and finding no file turns the Veneno flag back off, as the next line
        // expects.
        Assert.False(LocalDB.IsAbfileAB_carExist(14));
        Assert.False(LocalDB.GetAB_car("Veneno"));
    }

    [Fact]
    public void StarsOnlyGrowAndUnlockTheNextRegionAtItsCount()
    {
        Wait(9);
        // A lower score never replaces a higher one: match 0 keeps 3 over 1 and match 1 rises to
        // 2, so region 0 totals 3 + 2 = 5.
        LocalDB.updateSubLevelStar(0, 0, 3);
        LocalDB.updateSubLevelStar(0, 0, 1);
        LocalDB.updateSubLevelStar(0, 1, 1);
        LocalDB.updateSubLevelStar(0, 1, 2);

        Assert.Equal(3, LocalDB.getSubLevelStar(0, 0));
        Assert.Equal(2, LocalDB.getSubLevelStar(0, 1));
        Assert.Equal(5, LocalDB.totalStar);
        Assert.Equal(5, LocalDB.getBigLevelStar(0));
        Assert.False(LocalDB.isBigLevelUnlocked(1));

        // One more star makes 6, which unlocks region 1 but not region 2 and makes 1 the highest
        // open region.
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
        // Here the lower time wins: 80 beats 90 and 70 then replaces it, which totalBestScore
        // reports as 70000.
        LocalDB.updateLevelBestTime(0, 0, 80);
        LocalDB.updateLevelBestTime(0, 0, 90);
        Assert.Equal(80, LocalDB.getLevelBestTime(0, 0));
        LocalDB.updateLevelBestTime(0, 0, 70);
        Assert.Equal(70, LocalDB.getLevelBestTime(0, 0));
        Assert.Equal(70000, LocalDB.totalBestScore);

        // In an Elimination match the higher value is kept: 20 survives 15 and 25 replaces it.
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
        // Version 1 is stored before startup, so no extra data is saved and four regions load;
        // after a reset to 0 and a restart, the SDK's extra data is stored under ExtDt and the
        // version becomes 1.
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
