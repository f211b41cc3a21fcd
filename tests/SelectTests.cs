/*
 * Walks the region list and the match list behind it: region markers and stars, the package-app
 * route, each match row's mode, lock, stars and car limit, paging between regions, and buying a
 * region's unlock. Helpers reach either screen, and Rows collects the match rows.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SelectTests : GameTest
{
    const string Items = "Canvas/SelectLevel/Panel/Panel/LevelItem";
    const string Match = "Canvas/SelectMatch/";

    static void EnterRegionList()
    {
        EnterGarage();
        Do("Canvas OnNext");
        Wait(1);
    }

    static void EnterMatchList()
    {
        EnterRegionList();
        Do("Canvas/SelectLevel onClickLevelBtn 0");
        Wait(1);
    }

    /// <summary>
    /// Passing true includes inactive rows, so the indexes below count hidden rows too.
    /// </summary>
    static UIMatchListItem[] Rows() =>
        Get<UISelectMatch>("Canvas/SelectMatch").uiMatchItemRoot.GetComponentsInChildren<UIMatchListItem>(true);

    [Fact]
    public void OnNextOnALockedCarDoesNothingAndOnAnUnlockedOneListsEveryRegion()
    {
        EnterGarage();
        LocalDB.updateSubLevelStar(0, 0, 2);
        // On a locked car OnNext leaves the region list closed. Back on the first car it opens
        // with four of eight slots used, and region 0 shows the 2 stars just set out of 15.
        Do("Canvas OnRight");
        Wait(1);
        Do("Canvas OnNext");
        Assert.False(Active("Canvas/SelectLevel"));

        Do("Canvas OnLeft");
        Wait(1);
        Do("Canvas OnNext");

        Assert.True(Active("Canvas/SelectLevel"));
        Assert.False(Active("Canvas/Garage"));
        Assert.Equal(new[] { true, true, true, true, false, false, false, false },
            Enumerable.Range(0, 8).Select(i => Active(Items + i)));
        Assert.Equal(new[] { "City", "Desert", "Snow", "Harbor" }, Enumerable.Range(0, 4).Select(i => TextAt(Items + i + "/Name")));
        Assert.Equal("2/15", TextAt(Items + "0/AllStar/Text"));
        Assert.Equal("0/9", TextAt(Items + "1/AllStar/Text"));
        Assert.Equal(new[] { false, true, true, false }, Enumerable.Range(0, 4).Select(i => Active(Items + i + "/Icon_Hot")));
    }

    [Fact]
    public void APackageRegionOpensWithItsBundleElseAsksTheSdkToGetOrLaunchItsApp()
    {
        RiseSdk.Instance.SetAppInstalled("com.example.racing.snow", true);
        EnterGarage();
        // The bundle file for region 3's first match exists only while the region list is built,
        // and finally removes it even if that step throws.
        string bundle = XGlobal.XReadOnly.SD_card_ABPath + XGameConfigs.instance.matchLevels[3].matches[0].scene
            + "/AssetBundles/Android/Android";
        Directory.CreateDirectory(Path.GetDirectoryName(bundle));
        File.WriteAllText(bundle, "bundle");
        try
        {
            Do("Canvas OnNext");
        }
        finally
        {
            File.Delete(bundle);
        }

        // Region 0 is ready, region 1 still needs its download, region 2 is present but
        // star-locked, and region 3 counts as unlocked.
        Assert.False(Active(Items + "0/UnDownload"));
        Assert.False(Active(Items + "0/UnlockStar"));
        Assert.True(Active(Items + "1/UnDownload"));
        Assert.False(Active(Items + "2/UnDownload"));
        Assert.True(Active(Items + "2/UnlockStar"));
        Assert.False(Active(Items + "3/UnDownload"));
        Assert.False(Active(Items + "3/UnlockStar"));
        Assert.True(LocalDB.isBigLevelUnlocked(3));

        // Region 1's tap asks the SDK to get its app with a referrer, region 2's tap launches the
        // installed app, and the region list stays open.
        Do(Items + "1 onClick");
        Do(Items + "2 onClick");

        Assert.Contains("GetApp(com.example.racing.desert&id=desert&referrer=utm_source%3DFrom_0_0)", RiseSdk.Instance.Calls);
        Assert.Contains("LaunchApp(com.example.racing.snow)", RiseSdk.Instance.Calls);
        Assert.True(Active("Canvas/SelectLevel"));
    }

    [Fact]
    public void OnClickLevelBtnOpensTheMatchListOnlyForAnUnlockedRegion()
    {
        EnterRegionList();

        Do("Canvas/SelectLevel onClickLevelBtn 1");
        Assert.True(Active("Canvas/SelectLevel"));
        Assert.False(Active("Canvas/SelectMatch"));

        Do("Canvas/SelectLevel onClickLevelBtn 0");
        Assert.False(Active("Canvas/SelectLevel"));
        Assert.True(Active("Canvas/SelectMatch"));
        Assert.Equal("City", TextAt(Match + "Title/LevelName"));
    }

    [Fact]
    public void TheMatchListShowsEachMatchsModeLockAndStars()
    {
        EnterGarage();
        LocalDB.updateSubLevelStar(0, 0, 2);
        Do("Canvas OnNext");
        Wait(1);
        Do("Canvas/SelectLevel onClickLevelBtn 0");
        Wait(1);

        UIMatchListItem[] rows = Rows();
        // Only the last of the five rows is locked, and its lock shows 3; row 0's 2 stars light
        // two of its three.
        Assert.Equal(new[] { "Classic", "Elimination", "1 VS 1", "Test Drive", "Time Trial" }, rows.Select(r => r.matchType.text));
        Assert.Equal(new[] { false, false, false, false, true }, rows.Select(r => r.lockImage.gameObject.activeSelf));
        Assert.Equal("3", rows[4].lockImage.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal(new[] { true, true, false }, rows[0].stars.Select(s => s.activeSelf));
        Assert.Equal("2/15", TextAt(Match + "Title/BG/Lab-StarCount"));
    }

    [Fact]
    public void SelectingAMatchShowsItsCarLimitAndModeInfo()
    {
        EnterMatchList();
        UIMatchListItem[] rows = Rows();
        string[] modes = XGlobal.instance.matchModeInfo;
        Assert.Equal("Any Car", TextAt(Match + "Panel/LimitCar"));
        Assert.Equal("Downtown", TextAt(Match + "Panel/FieldName"));

        // Row 2 limits the race to one named car, shows matchModeInfo's text at the OneVsOne index
        // and sets curSubLv to 2. Row 4 limits it to C-level cars.
        rows[2].toggle.OnPointerClick(null);
        Assert.Equal("Only \"Mustang\"", TextAt(Match + "Panel/LimitCar"));
        Assert.Equal(modes[(int)XGameConfigs.MatchType.OneVsOne], TextAt(Match + "Panel/ModeInfo"));
        Assert.Equal(2, XGlobal.curSubLv);

        rows[4].toggle.OnPointerClick(null);
        Assert.Equal("Only \"C\" Level Car", TextAt(Match + "Panel/LimitCar"));
        Assert.Equal(modes[(int)XGameConfigs.MatchType.TimeTrail], TextAt(Match + "Panel/ModeInfo"));
    }

    [Fact]
    public void LeftFromTheFirstRegionShowsTheLastAndSwitchingWaitsForTheReset()
    {
        EnterMatchList();

        // Left from region 0 wraps to locked region 3 at 0 of 18 stars. An immediate right is
        // ignored; only after 0.2 s does right wrap back to 0.
        Do("Canvas/SelectMatch onLeftBtn");
        Assert.Equal(3, XGlobal.curBigLv);
        Assert.Equal("Harbor", TextAt(Match + "Title/LevelName"));
        Assert.True(Active(Match + "Unlock"));
        Assert.Equal("0/18", TextAt(Match + "Unlock/BG/StarNum"));

        Do("Canvas/SelectMatch onRightBtn");
        Assert.Equal(3, XGlobal.curBigLv);
        Wait(0.2f);
        Do("Canvas/SelectMatch onRightBtn");
        Assert.Equal(0, XGlobal.curBigLv);
        Assert.Equal("City", TextAt(Match + "Title/LevelName"));
    }

    [Fact]
    public void UnlockingARegionTakesItsPriceOrOpensTheShopWhenTooLow()
    {
        EnterMatchList();
        Do("Canvas/SelectMatch onRightBtn");
        // With gold at 0, region 1 still unlocks, leaving gold at minus its price and every row
        // unlocked. At that negative balance region 2 is refused and the shop opens.
        LocalDB.gold = 0;

        Do("Canvas/SelectMatch onUnlock");

        Assert.True(LocalDB.isBigLevelUnlocked(1));
        Assert.Equal(-XGameConfigs.instance.matchLevels[1].unlockPrice.price, LocalDB.gold);
        Assert.False(Active(Match + "Unlock"));
        Assert.DoesNotContain(Rows(), r => r.lockImage.gameObject.activeSelf);

        Wait(0.2f);
        Do("Canvas/SelectMatch onRightBtn");
        Do("Canvas/SelectMatch onUnlock");
        Assert.False(LocalDB.isBigLevelUnlocked(2));
        Assert.True(Active("Canvas/ShopDlg"));
    }
}
