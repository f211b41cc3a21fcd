/*
 * Holds the game's fixed configuration, which LitJson builds once from the "Data/GameConfigs" text
 * resource and shares through the static instance. The nested serializable classes mirror the JSON
 * layout: cars with unlock and upgrade prices, matches grouped into match levels, and mission sets
 * for daily tasks and achievements. The loaded object is mutable shared state, and LoadAB_Car
 * writes asset-bundle fields into its Car entries at runtime. GetMatchTypeName turns a match type
 * into display text.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Game configuration from Resources "Data/GameConfigs": cars, upgrades, missions and match levels.
/// </summary>
public class XGameConfigs
{
    /// <summary>
    /// This static initializer runs on first use of the type. If the resource is missing, reading
    /// .text throws, and the type fails to initialize for the rest of the run.
    /// </summary>
    public static XGameConfigs instance = JsonMapper.ToObject<XGameConfigs>(Resources.Load<TextAsset>("Data/GameConfigs").text);

    public enum MissionType
    {
        TotalCar, SRangeCar, ARangeCar, BRangeCar, CRangeCar, DRangeCar, PaintCar, UpgradeCar, FullLevelCar,
        TotalStar, TotalMatch, RewriteRecord, CompleteTask,
        UnlockLevel2, UnlockLevel3, UnlockLevel4, UnlockLevel5,
        PerfectLevel1, PerfectLevel2, PerfectLevel3, PerfectLevel4, PerfectLevel5,
        Vip1, Vip2, Vip3, Vip4, Vip5
    }

    public enum MatchType
    {
        Classic, Elimination, OneVsOne, TimeTrail, TestDrive
    }

    public enum CarRange
    {
        /// <summary>
        /// None is the default for Match.needCarRange when the JSON gives no range.
        /// </summary>
        S, A, B, C, D, None
    }

    public enum PriceType
    {
        Gold, Diamond, Money, Other
    }

    public enum ABType
    {
        abcar, ablevel
    }

    [Serializable]
    public class CarPrice
    {
        public PriceType priceType;
        public float price;
    }

    /// <summary>
    /// One upgrade level's price for each stat.
    /// </summary>
    [Serializable]
    public class Price
    {
        public PriceType priceType;
        public float topSpeed;
        public float acc;
        public float nosSpeed;
        public float handle;
    }

    [Serializable]
    public class Car
    {
        public string name;
        public bool NowUse;
        public CarRange carRangeId;
        public Sprite carRange;
        public Color color;
        public GameObject standard;
        public float topSpeed;
        public float acc;
        public float nosSpeed;
        public float handle;
        public CarPrice unlockPrice;
        public CarPrice fullUpgradePrice;
        public Price[] upgradePrices;
        public bool IsabCar;
        public int HotNum;
        /// <summary>
        /// These default to empty strings so cars absent from the extra data still have non-null
        /// values. LoadAB_Car appends abpkgName directly to the SD-card path.
        /// </summary>
        public string abpkgName = "";
        public string otherpkgName = "";
        public string CarModelmg = "";
    }

    [Serializable]
    public class Racer
    {
        public int carIndex;
        public int performance;
        public int topSpdLevel;
        public int accLevel;
        public int nosSpdLevel;
        public int handleLevel;
        public string name;
    }

    [Serializable]
    public class ObstacleAiCarSet
    {
        public bool clockwise;
        public bool detectable;
    }

    [Serializable]
    public class Match
    {
        public MatchType type;
        public string scene;
        public string showSceneName;
        public int playerStartIdx;
        public int unlockStarNum;
        public int lap;
        public int needCarIdx = -1;//-1: any car
        public CarRange needCarRange = CarRange.None;
        public ObstacleAiCarSet[] obstacleAiCars;
        /// <summary>
        /// The default holds three entries, used when the JSON omits the field.
        /// </summary>
        public int[] timeStar = new int[3];
        public Racer[] racers;
    }

    /// <summary>
    /// A region with its matches. subPackage is empty for a built-in region.
    /// </summary>
    [Serializable]
    public class MatchLevel
    {
        public string name;
        public int unlockStarNum;
        public int saleCarIdx;
        public int saleCarLevelIdx;
        public float saleCarOldPrice;
        public float saleCarNewPrice;
        /// <summary>
        /// This is initialized so a level without an unlock price in the JSON still has one: Gold,
        /// the first PriceType, at price 0.
        /// </summary>
        public CarPrice unlockPrice = new CarPrice();
        public string matchLevelVersion;
        public int HotNum;
        public string sceneBgUrl;
        public string matchBgUrl;
        public Texture sceneBgTexture;
        public Texture matchBgTexture;
        public string subPackage;
        public string subRefer;
        public Match[] matches;
    }

    [Serializable]
    public class MissionSet
    {
        public MissionType type;
        public int completeNum;
        public string missionName;
        public int rewardGold;
    }

    /// <summary>
    /// One row of the top downloads list: an extra car or region.
    /// </summary>
    [Serializable]
    public class ABDownLoadInfo
    {
        public string abName;
        public int HotNum;
        public ABType type;
        public bool IsLoaded;
        public int index;
        public string subpkgName;
    }

    public List<Car> cars;
    public MissionSet[] dailyTasks;
    public MissionSet[] achievements;
    /// <summary>
    /// This starts as an empty list, so missing JSON data leaves it empty. cars has no initializer
    /// and stays null in that case.
    /// </summary>
    public List<MatchLevel> matchLevels = new List<MatchLevel>();

    public float topSpeedPerLevel;
    public float accPerLevel;
    public float nosSpeedPerLevel;
    public float handlePerLevel;

    public float maxTopSpeed;
    public float maxAcc;
    public float maxNosSpeed;
    public float maxHandle;

    /// <summary>
    /// Only three types get custom text. Any other type falls back to its enum identifier, so
    /// Classic gives "Classic" and OneVsOne gives "1 VS 1".
    /// </summary>
    public static string GetMatchTypeName(MatchType type)
    {
        switch (type)
        {
            case MatchType.OneVsOne:
                return "1 VS 1";
            case MatchType.TimeTrail:
                return "Time Trial";
            case MatchType.TestDrive:
                return "Test Drive";
        }
        return type.ToString();
    }
}
