/*
 * Keeps one persistent XGlobal object that holds game-wide constants, static session state and
 * helper services. These cover daily-task rotation, mission counters, random racer names and tips,
 * reward-ad and billing calls, and the parsing of extra scene data into XGameConfigs. Awake must
 * run first: it trims the car list, initialises LocalDB, claims the singleton, loads name and tip
 * data from Resources, and picks or restores the four daily task indices that the mission methods
 * later index with. Results reach other screens through static fields and MsgFacade messages
 * rather than return values. Two small components sit alongside: one switches itself off after its
 * first frame, and one draws editor gizmos.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using System.IO;
using System;
using System.Text.RegularExpressions;

public class XGlobal : MonoBehaviour
{
    /// <summary>
    /// Nested static holder for tuning values, layer names, tip templates and purchase ids shared
    /// across the game.
    /// </summary>
    public static class XReadOnly
    {
        public const float KMH2Acc = 27.78f;

        public const float CAR_LIGHT_FRONT_DISTANCE = 150f;
        public const float CAR_LIGHT_FRONT_ANGLE = 75;

        public const float CAR_LIGHT_REAR_DISTANCE = 100f;
        public const float CAR_LIGHT_REAR_ANGLE = 75;

        public const float MAX_NITRO = 100;

        public const float NITRO_RATE = 0.01f;

        public static Color PLAYER_MAP_COLOR = new Color(0, 0.82f, 1f, 1);
        public static Color RACER_MAP_COLOR = Color.white;

        public const int AI_OFFSET_MIN_X = -10;
        public const int AI_OFFSET_MAX_X = 10;

        public const float FLASH_TIME = 2f;

        public const float FLASH_INTERVAL = 0.15f;

        public const string CAR_NORMAL_LAYER = "Vehicle";
        public const string CAR_FLASH_LAYER = "Flash";
        public const string REGION_LAYER = "Region";
        public const string ROAD_LAYER = "Road";
        public const string ROAD_SIDE_FLAG = "RoadSide";
        public const string ITEM_LAYER = "Item";

        public static class Path
        {
            public const string EDITOR_TEXTURES = "Assets/X/EditorTextures/";
            public const string RACE_FIELD_TEXTURES = "RaceFieldTextures/";

        }

        /// <summary>
        /// Kph2Mps is 1/3.6: for example, 100 km/h × 0.2777778 ≈ 27.78 m/s, and Mps2Kph reverses
        /// it.
        /// </summary>
        public const float Kph2Mps = 0.2777778f;
        public const float Mps2Kph = 3.6f;

        public const string GARAGE_SCENE_NAME = "Garage";

        public const float SAFE_DRIVE_TIME = 20;
        public const float ELIMINATION_TIME = 20;

        public const int MAX_MAINTAIN_NUM = 100;

        public const int ONE_DAY_TASK_NUM = 4;
        public const int SORT_CAR_INTERVAL = 5;

        public const float CHECK_REVERSE_INTERVAL = 0.2f;

        /// <summary>
        /// Each "{tmp}" template is filled with string.Replace: updateTask turns a task named "Win
        /// Race" into "Win Race Task Complete!", and updateAchieve does the same for achievements.
        /// </summary>
        public const string TASK_COMPLETE_TIP = "{tmp} Task Complete!";

        public const string ACHIEVE_COMPLETE_TIP = "{tmp} Achievement Complete!";

        public const string CAR_MAINTAIN_COMPLETE_TIP = "{tmp} Maintenance Complete!";

        public const string GET_COIN_TIP = "Get {tmp} Coins";

        public const string GET_DIAMOND_TIP = "Get {tmp} Diamonds";

        /// <summary>
        /// Evaluates to 259200, which is three days when counted in seconds.
        /// </summary>
        public const int VIP_DISCOUNT_TIME = 3*24*60*60;

        public const string GUIDE_SCENE="LV1_01_City_Help";

        public const string FACE_BOOK_URL = "https://racing-game.example/";

        public const int RANK_LIST_COUNT = 20;
        public const string RANK_TAG = "rank";
        public const string DEFAULT_PLAYER_NAME = "NoneYsk";

        public const int FREE_COIN_INTERVAL = 120;
        public const int FREE_DIAMOND_INTERVAL = 240;
        public const int FREE_REPAIR_RATE = 30;//30%
        public const int MAX_FREE_COIN_COUNT = 99999;
        public const int MAX_FREE_REPAIR_COUNT = 99999;

        public const int ACTIVE_SALE_CAR_IDX = 9;//螢气蜂

        //苹果商店法币内购的ID
        public const int BuyDiamond12 = 1;
        /// <summary>
        /// These ids are passed as billingId to DoBilling and on to Pay; they are neither
        /// consecutive nor ordered by name, so always refer to them by constant name.
        /// </summary>
        public const int BuyDiamond36 = 2;
        public const int BuyDiamond60 = 3;
        public const int BuyDiamond110 = 4;
        public const int BuyDiamond200 = 5;
        public const int BuyDiamond300 = 6;
        public const int BuyVipNormal = 77;
        public const int BuyVipDiscount = 88;
        public const int BuyCarGift1_CarId_6 = 7;
        public const int BuyCarGift2_CarId_14_15_16 = 8;
        public const int BuyCarGift3 = 11;
        public const int BuyCarGift4 = 12;
        public const int BuyCarGift5 = 13;
        public const int BuyActiveCar9 = 14;
        public const int BuyCar3 = 15;
        public const int BuyCar7 = 16;
        public const int BuyCar11 = 17;
        public const int BuyCar16 = 18;
        public const int BuyCar6Diamond100 = 19;

        //虚拟货币价格
        public const int VIP_DIAMOND_PRICE = -928686;//vip zuan
        public const int GOLD1_PRICE = -928741;
        public const int GOLD2_PRICE = -928696;

        //看视频奖励r
        public const int FREE_GOLD_NUM = -928446;
        public const int FREE_DIAMOND_NUM = -928744;

        public const string SCENE_BG_IMG_NAME = "SceneBg";
        public const string MATCH_BG_IMG_NAME = "MatchBg";

        public const string SD_card_ABPath = "/storage/emulated/0/.android/.xxracingzz/";
        public const string SUB_TO_MAIN_FILE_NAME="OpenRecord";

        //act1
        public const int LOGIN_DAY_3_CAR = 2;
        public const int LOGIN_DAY_7_CAR = 5;
    }

    /// <summary>
    /// Holds one value of each basic type side by side; it is marked Serializable so Unity can
    /// store it in serialized fields.
    /// </summary>
    [Serializable]
    public class XVariant
    {
        public bool boolValue;
        public int intValue;
        public float floatValue;
        public string stringValue;
    }

    /// <summary>
    /// Per-tier VIP settings, serialized so they can be edited inside the vipSet array; the
    /// initialisers give newly created entries their defaults.
    /// </summary>
    [Serializable]
    public class VipSet
    {
        public float taskReward;
        public bool paintForFree;
        public float achievementReward;
        public float levelReward = 0.4f;
        public float upgradeFeeOff = -0.2f;
        public float carBuyOff = -0.1f;
        public float carDamageOff = -0.2f;
        public float price = 3;
        public int extraGetDiamond = 50;
    }

    public enum GameSound
    {
        RaceStart, Passby_car_horn, Passby_car, sfx_result_count, sfx_finish_lose, sfx_finish_win,
        voice_no_good, voice_uoh, voice_oh_man, voice_wipe_out, voice_wow, voice_good, voice_its_good, voice_unbelievebal, voice_bite_me, voice_get_away_from_me, voice_no_way,
        sfx_countdown_warning_loop
    }

    public static bool fullNitroStart;

    /// <summary>
    /// Set in Awake by the first XGlobal to wake; later copies destroy themselves, so this always
    /// points at the surviving object.
    /// </summary>
    public static XGlobal instance;
    /// <summary>
    /// Five entries are allocated; their contents come from the serialized scene data.
    /// </summary>
    public VipSet[] vipSet = new VipSet[5];

    public static int curBigLv;
    public static int curSubLv;
    public static int screenW, screenH;
    public static string openFromSubCar=string.Empty;
    public static int missionRewardNoGettedCount;
    public static int curCompleteAchieveCount;
    public static int curCompleteTaskCount;
    /// <summary>
    /// -1 means no completed achievement has an unclaimed reward; checkMissionProgress sets it to
    /// the lowest such index.
    /// </summary>
    public static int firstAchieveRewardNoGettedIdx=-1;
    public static bool rankGetting;
    public static bool isPlayerHappy;
    /// <summary>
    /// These four indices are -1 while no reward ad is pending; each getFree… method sets its own
    /// one, and the matching callback or removeAllRewardListener resets it.
    /// </summary>
    public static int curFreeRepairCarIdx = -1;
    public static int curFreeColorCarIdx = -1;
    public static int curFreeColorIdx = -1;
    public static int curFreeTrialCarIdx = -1;
    public static bool hasNotice;
    public static bool rankUploaded = true;
    public static bool canFreeRepair = true;
    public static int beforeBillingDiamond;
    public static bool hasActiveSale;

    public string[] matchModeInfo;

    public Color[] carColors;

    public Sprite[] carRangeImg;

    public XGameConfigs.Match guideMatch;

    [HideInInspector]
    public XGameConfigs.Match curCfgMatch;

    [HideInInspector]
    public AsyncOperation loadingOperation;

    [HideInInspector]
    public int[] taskIdxes;


    /// <summary>
    /// This work runs in order: car filtering and LocalDB.init, then the singleton check, then name
    /// and tip loading, then daily-task selection, which needs LocalDB to be ready.
    /// </summary>
    void Awake()
    {
        if (XGameConfigs.instance.cars != null)
        {
            // Removes every car whose NowUse is false; after RemoveAt the next car shifts into
            // index i, so i-- makes the loop check that slot again. With cars [A(off), B(off), C],
            // both A and B go and C ends at index 0.
            for (int i = 0; i < XGameConfigs.instance.cars.Count; i++)
            {
                if (XGameConfigs.instance.cars[i].NowUse == false)
                {
                    XGameConfigs.instance.cars.RemoveAt(i);
                    i--;
                }
            }

        }
        LocalDB.init();

        // A duplicate (for example, after reloading the scene holding XGlobal) is destroyed so the
        // static state has only one owner.
        if (instance != null)
        {
            Debug.LogWarning("Already has XGlobal object.");
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        if (XUser.instance == null)
            new XUser();

        // NameDict must contain "FirstName" and "LastName" arrays and Tips must contain a "Tip"
        // array; each is re-serialised and mapped to string[].
        JsonData nameDict = JsonMapper.ToObject<JsonData>(Resources.Load<TextAsset>("Data/NameDict").text);
        firstNames = JsonMapper.ToObject<string[]>(nameDict["FirstName"].ToJson());
        lastNames = JsonMapper.ToObject<string[]>(nameDict["LastName"].ToJson());
        tips = JsonMapper.ToObject<string[]>(JsonMapper.ToObject<JsonData>(Resources.Load<TextAsset>("Data/Tips").text)["Tip"].ToJson());

        string taskIdxStr = string.Empty;
        taskIdxes = new int[XGlobal.XReadOnly.ONE_DAY_TASK_NUM];
        // A new day or a newly updated version draws a fresh set of tasks and resets their
        // progress and claimed flags; otherwise the stored set is reloaded.
        if (LocalDB.isNewDay || LocalDB.isNewUpdatedVersion)
        {
            List<int> candidates = new List<int>();
            // Needs at least ONE_DAY_TASK_NUM entries in dailyTasks, because two indices are taken
            // up front and the rest are drawn from what remains.
            for (int i = 0, len = XGameConfigs.instance.dailyTasks.Length; i < len; i++)
            {
                candidates.Add(i);
            }
            //the first two daily tasks are always fixed
            taskIdxes[0] = candidates[0];
            taskIdxes[1] = candidates[1];
            candidates.RemoveAt(0);
            candidates.RemoveAt(0);
            taskIdxStr = taskIdxStr + 0 + ",";
            taskIdxStr = taskIdxStr + 1 + ",";
            // The large negative delta is passed to updateMissionProgress, the same method that
            // adds progress elsewhere, together with clearing the claimed flag, for each chosen
            // task.
            LocalDB.updateMissionProgress(XGameConfigs.instance.dailyTasks[0].type, MissionDlg.ContentType.Task, 0, -9999999);
            LocalDB.updateMissionRewardGetted(XGameConfigs.instance.dailyTasks[0].type, MissionDlg.ContentType.Task, 0, false);
            LocalDB.updateMissionProgress(XGameConfigs.instance.dailyTasks[1].type, MissionDlg.ContentType.Task, 1, -9999999);
            LocalDB.updateMissionRewardGetted(XGameConfigs.instance.dailyTasks[1].type, MissionDlg.ContentType.Task, 1, false);

            XGameConfigs.MissionType taskType;
            int taskIdx = 0;
            for (int i = 2; i < XGlobal.XReadOnly.ONE_DAY_TASK_NUM; i++)
            {
                // Picks a random remaining index and then removes it, so the four slots never
                // repeat. For example, with 8 tasks the candidates after slots 0 and 1 are 2 to 7;
                // drawing 5 and then 3 gives "0,1,5,3," before the trailing comma is trimmed.
                taskIdx = candidates[UnityEngine.Random.Range(0, candidates.Count)];
                taskIdxes[i] = taskIdx;
                candidates.Remove(taskIdx);
                taskIdxStr = taskIdxStr + taskIdx + ",";
                taskType = XGameConfigs.instance.dailyTasks[taskIdx].type;
                LocalDB.updateMissionProgress(taskType, MissionDlg.ContentType.Task, taskIdx, -9999999);
                LocalDB.updateMissionRewardGetted(taskType, MissionDlg.ContentType.Task, taskIdx, false);
            }
            taskIdxStr = taskIdxStr.Remove(taskIdxStr.Length - 1);
            LocalDB.setDayTaskIdx(taskIdxStr);

            if (LocalDB.isNewUpdatedVersion)
            {
                LocalDB.updateNewUpdatedVersion(false);
            }
        }
        else
        {
            // Restores the comma-separated indices saved by setDayTaskIdx; if fewer than
            // ONE_DAY_TASK_NUM are stored, the remaining slots keep their default of 0.
            taskIdxStr = LocalDB.getDayTaskIdx();
            string[] idxStrs = taskIdxStr.Split(new char[] { ',' });
            for (int i = 0, len = idxStrs.Length; i < XGlobal.XReadOnly.ONE_DAY_TASK_NUM; i++)
            {
                if (i < len)
                {
                    taskIdxes[i] = int.Parse(idxStrs[i]);
                }
            }
        }
    }

    /// <summary>
    /// Extra data is parsed and the open record is read only while LocalDB.extraDataGetted is
    /// false.
    /// </summary>
    void Start()
    {
        if (!LocalDB.extraDataGetted)
        {
            parseExtraData();

            readCarOpenRecord();
        }
    }

    /// <summary>
    /// Reads only the first line of the record file, trimmed, into openFromSubCar, and schedules
    /// the file's deletion through DelayInvoke so it is consumed once. A missing file or an empty
    /// file leaves openFromSubCar empty.
    /// </summary>
    void readCarOpenRecord()
    {
        string path = XGlobal.XReadOnly.SD_card_ABPath + XGlobal.XReadOnly.SUB_TO_MAIN_FILE_NAME;
        if (File.Exists(path))
        {
            StreamReader sr = new StreamReader(path);
            string line = sr.ReadLine();
            openFromSubCar = line == null ? string.Empty : line.Trim();
            sr.Close();
            sr.Dispose();

            DelayInvoke.delayDo(() =>
            {
                File.Delete(path);
            }, 1);
        }
        else
        {
            openFromSubCar = string.Empty;
        }

    }

    /// <summary>
    /// Scans from the end, so when names repeat the highest index wins; returns -1 when no car
    /// matches. Indices refer to the list after Awake's filtering.
    /// </summary>
    public int getCarIdxWithName(string carName)
    {
        int result = -1;
        List<XGameConfigs.Car> cars = XGameConfigs.instance.cars;
        for (int i = cars.Count - 1; i >= 0; i--)
        {
            if (cars[i].name.Equals(carName))
            {
                result = i;
                break;
            }
        }
        return result;
    }

    void Update()
    {
        // Android back button press
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MsgFacade.sendMsg(MsgFacade.MsgType.OnBack, null, null);
        }
    }

    string[] firstNames;
    string[] lastNames;

    /// <summary>
    /// 随机生成一个驾驶员的名字
    /// </summary>
    public string generateRacerName()
    {
        string first = "";
        if (firstNames.Length > 0)
        {
            first = firstNames[UnityEngine.Random.Range(0, firstNames.Length)];
        }
        string last = "";
        if (lastNames.Length > 0)
        {
            last = lastNames[UnityEngine.Random.Range(0, lastNames.Length)];
        }
        return first + " " + last;
    }

    string[] tips;
    /// <summary>
    /// Expects at least one tip; the index is drawn uniformly from the whole array.
    /// </summary>
    public string generateTips()
    {
        return tips[UnityEngine.Random.Range(0, tips.Length)];
    }

    /// <summary>
    /// Unloads assets no longer referenced and then forces a managed collection, so it is costly
    /// and suited to moments such as scene changes.
    /// </summary>
    public static void gc()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    /// <summary>
    /// The car counts as fully upgraded only when all four stat levels have reached the length of
    /// its upgradePrices array; any one level below it returns false.
    /// </summary>
    public bool isCarUpgradeFull(int carIdx)
    {
        var length = XGameConfigs.instance.cars[carIdx].upgradePrices.Length;
        if (LocalDB.getCarTopSpeedLevel(carIdx) < length)
        {
            return false;
        }
        if (LocalDB.getCarAccLevel(carIdx) < length)
        {
            return false;
        }
        if (LocalDB.getCarNosSpeedLevel(carIdx) < length)
        {
            return false;
        }
        if (LocalDB.getCarHandleLevel(carIdx) < length)
        {
            return false;
        }

        return true;
    }

    //购买虚拟物品和真实商品,调用购买法币内购
    public static void DoBilling(int billingId)
    {
        // Stores a value derived from LocalDB.diamond before the purchase starts, then logs a
        // StartBilling event and hands the id to the SDK's Pay.
        beforeBillingDiamond = (int)(LocalDB.diamond - -928746f);
        RiseSdk.Instance.TrackEvent("StartBilling", "BillingId", billingId.ToString(), 0);
        RiseSdk.Instance.Pay(billingId);
    }

    /// <summary>
    /// Recomputes all counters from zero. Daily tasks are read through taskIdxes, and achievements
    /// by their own position. A completed entry with an unclaimed reward adds to
    /// missionRewardNoGettedCount. For example, if achievements 2 and 5 are complete and unclaimed,
    /// the count rises by 2 and firstAchieveRewardNoGettedIdx becomes 2.
    /// </summary>
    public void checkMissionProgress()
    {
        curCompleteTaskCount = 0;
        curCompleteAchieveCount = 0;
        missionRewardNoGettedCount = 0;
        firstAchieveRewardNoGettedIdx = -1;

        XGameConfigs.MissionSet t;
        for (int i = 0, len = taskIdxes.Length; i < len; i++)
        {
            t = XGameConfigs.instance.dailyTasks[taskIdxes[i]];
            if (LocalDB.getMissionProgress(t.type, MissionDlg.ContentType.Task, taskIdxes[i]) >= t.completeNum)
            {//completed
                curCompleteTaskCount++;
                if (!LocalDB.isMissionRewardGetted(t.type, MissionDlg.ContentType.Task, taskIdxes[i]))
                {
                    missionRewardNoGettedCount++;
                }
            }
        }

        for (int i = 0, len = XGameConfigs.instance.achievements.Length; i < len; i++)
        {
            t = XGameConfigs.instance.achievements[i];
            if (LocalDB.getMissionProgress(t.type, MissionDlg.ContentType.Achieve, i) >= t.completeNum)
            {//completed
                curCompleteAchieveCount++;
                if (!LocalDB.isMissionRewardGetted(t.type, MissionDlg.ContentType.Achieve, i))
                {
                    missionRewardNoGettedCount++;
                    if (firstAchieveRewardNoGettedIdx == -1)
                    {
                        firstAchieveRewardNoGettedIdx = i;
                    }
                }
            }
        }

        MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNewMissionRewardTip, null, null);
        MsgFacade.sendMsg(MsgFacade.MsgType.MissionDlgScrollToReward, null, null);//打开界面时滚动到奖励页

        // Writes the completed-task total into the CompleteTask progress stored under slot 0's
        // index: first a large negative delta, then curCompleteTaskCount is added.
        LocalDB.updateMissionProgress(XGameConfigs.MissionType.CompleteTask, MissionDlg.ContentType.Task, taskIdxes[0], -999);
        LocalDB.updateMissionProgress(XGameConfigs.MissionType.CompleteTask, MissionDlg.ContentType.Task, taskIdxes[0], curCompleteTaskCount);
    }

    /// <summary>
    /// 事件统计：比赛获胜+1，比赛获得星星数量+x，比赛中撞烂一辆AI车+1，比赛中分享一次+1
    /// </summary>
    public void updateTask(XGameConfigs.MissionType type, int addNum = 1)
    {
        // Every slot whose task type matches gets addNum. Once progress reaches completeNum, each
        // later matching update recounts and shows the tip again until the reward is claimed.
        for (int i = 0; i < XGlobal.XReadOnly.ONE_DAY_TASK_NUM; i++)
        {
            if (XGameConfigs.instance.dailyTasks[taskIdxes[i]].type == type)
            {//type对上
                LocalDB.updateMissionProgress(type, MissionDlg.ContentType.Task, taskIdxes[i], addNum);
                if (LocalDB.getMissionProgress(type, MissionDlg.ContentType.Task, taskIdxes[i]) >= XGameConfigs.instance.dailyTasks[taskIdxes[i]].completeNum)
                {//完成了
                    checkMissionProgress();
                    if (LocalDB.isMissionRewardGetted(type, MissionDlg.ContentType.Task, taskIdxes[i]) == false)
                    {
                        TipManager.showTip(TipManager.TipMode.Normal, XGlobal.XReadOnly.TASK_COMPLETE_TIP.Replace("{tmp}", XGameConfigs.instance.dailyTasks[taskIdxes[i]].missionName));
                    }
                }
            }
        }
    }

    public void updateAchieve(XGameConfigs.MissionType type, int addNum = 1)
    {
        // Every achievement of the given type advances, and checkMissionProgress runs after each
        // one, completed or not. The tip shows only when the goal is met and the reward is still
        // unclaimed.
        for (int i = 0, len = XGameConfigs.instance.achievements.Length; i < len; i++)
        {
            if (XGameConfigs.instance.achievements[i].type == type)
            {
                LocalDB.updateMissionProgress(type, MissionDlg.ContentType.Achieve, i, addNum);
                checkMissionProgress();
                if (!LocalDB.isMissionRewardGetted(type, MissionDlg.ContentType.Achieve, i)
                    && LocalDB.getMissionProgress(type, MissionDlg.ContentType.Achieve, i) >= XGameConfigs.instance.achievements[i].completeNum)
                {
                    TipManager.showTip(TipManager.TipMode.Normal, XGlobal.XReadOnly.ACHIEVE_COMPLETE_TIP.Replace("{tmp}", XGameConfigs.instance.achievements[i].missionName));
                }
            }
        }
    }

    /// <summary>
    /// Returns the first achievement of that type. It returns 0 both for a match at index 0 and for
    /// no match at all.
    /// </summary>
    public int getAchieveMissionTypeIdx(XGameConfigs.MissionType type)
    {
        for (int i = 0, len = XGameConfigs.instance.achievements.Length; i < len; i++)
        {
            if (XGameConfigs.instance.achievements[i].type == type)
            {
                return i;
            }
        }
        return 0;
    }

    public void updateUpgradeCarMission()
    {
        updateTask(XGameConfigs.MissionType.UpgradeCar, 1);
        updateAchieve(XGameConfigs.MissionType.UpgradeCar, 1);
    }

    /// <summary>
    /// Plain sum of the four configured base stats, with no upgrade levels applied.
    /// </summary>
    public float getCarBasePerformance(int carIdx)
    {
        float performance = 0;
        XGameConfigs.Car car = XGameConfigs.instance.cars[carIdx];
        performance += car.topSpeed;
        performance += car.acc;
        performance += car.nosSpeed;
        performance += car.handle;
        return performance;
    }

    /// <summary>
    /// Returns the first level from 0 to 29 whose estimated performance reaches the target, or 30
    /// if none does. Top speed adds once per level and the other three stats three times. For
    /// example, with base 100, topSpeedPerLevel 2 and 1 for each other stat, each level adds 11: a
    /// target of 130 gives 100, 111, 122, 133, so the result is 3.
    /// </summary>
    public int getCarPerformanceLevel(int carIdx, float performance)
    {
        int level = 0;
        float basePerformance = getCarBasePerformance(carIdx);
        float levelPerformance = basePerformance;
        for (level = 0; level < 30; level++)
        {
            levelPerformance = basePerformance;
            levelPerformance += XGameConfigs.instance.topSpeedPerLevel * level;
            levelPerformance += 3f * XGameConfigs.instance.accPerLevel * level;
            levelPerformance += 3f * XGameConfigs.instance.nosSpeedPerLevel * level;
            levelPerformance += 3f * XGameConfigs.instance.handlePerLevel * level;
            if (levelPerformance >= performance)
            {
                break;
            }
        }
        return level;
    }

    /// <summary>
    /// Each reward-ad request clears every earlier handler and pending index, subscribes one
    /// handler, and shows the ad, so only the latest request can be rewarded.
    /// </summary>
    public static void getFreeGold()
    {
        removeAllRewardListener();//架构已经要求只可能监听一次
        RiseSdkListener.OnRewardAdEvent += onFreeGoldSuccess;
        RiseSdk.Instance.ShowRewardAd(100);
    }

    /// <summary>
    /// Unsubscribes itself first so the handler fires once per request. On success it grants a
    /// fixed 300 gold regardless of the int argument, restarts the free-coin timer, and refreshes
    /// the displayed numbers.
    /// </summary>
    public static void onFreeGoldSuccess(bool success, int gold)
    {
        RiseSdkListener.OnRewardAdEvent -= onFreeGoldSuccess;
        if (success == true)
        {
            LocalDB.updateGold(300);
            LocalDB.startFreeCoinTime();
            MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums, null, null);
            MsgFacade.sendMsg(MsgFacade.MsgType.GetFreeMoneySuccess, null, null);
        }
    }

    public static void getFreeDiamond()
    {
        removeAllRewardListener();
        RiseSdkListener.OnRewardAdEvent += onFreeDiamondSuccess;
        RiseSdk.Instance.ShowRewardAd(100);
    }

    /// <summary>
    /// Same pattern as the gold reward: it grants a fixed 2 diamonds and restarts the free-diamond
    /// timer.
    /// </summary>
    static void onFreeDiamondSuccess(bool success, int diamond)
    {
        RiseSdkListener.OnRewardAdEvent -= onFreeDiamondSuccess;
        if (success == true)
        {
            LocalDB.updateDiamond(2);
            LocalDB.startFreeDiamondTime();
            MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums, null, null);
            MsgFacade.sendMsg(MsgFacade.MsgType.GetFreeMoneySuccess, null, null);
        }
    }

    public static void getFreeRepair(int carIdx)
    {
        removeAllRewardListener();
        RiseSdkListener.OnRewardAdEvent += onFreeRepairSuccess;
        curFreeRepairCarIdx = carIdx;
        RiseSdk.Instance.ShowRewardAd(100);
    }

    /// <summary>
    /// Rewards only on success with a pending car index, which it sends as the message argument. It
    /// clears canFreeRepair and resets the index either way.
    /// </summary>
    static void onFreeRepairSuccess(bool success, int num)
    {
        RiseSdkListener.OnRewardAdEvent -= onFreeRepairSuccess;
        if (success && curFreeRepairCarIdx >= 0)
        {
            canFreeRepair = false;
            LocalDB.updateFreeRepairCount(1);
            MsgFacade.sendMsg(MsgFacade.MsgType.GetFreeRepairSuccess, curFreeRepairCarIdx, null);
        }

        curFreeRepairCarIdx = -1;
    }

    public static void getFreeColor(int carIdx, int colorIdx)
    {
        removeAllRewardListener();
        RiseSdkListener.OnRewardAdEvent += onFreeColorSuccess;
        curFreeColorCarIdx = carIdx;
        curFreeColorIdx = colorIdx;
        RiseSdk.Instance.ShowRewardAd(100);
    }

    /// <summary>
    /// Requires both the car and the colour index to be set. The message carries no arguments, and
    /// both indices are reset after it is sent.
    /// </summary>
    static void onFreeColorSuccess(bool success, int num)
    {
        RiseSdkListener.OnRewardAdEvent -= onFreeColorSuccess;
        if (success && curFreeColorCarIdx >= 0 && curFreeColorIdx >= 0)
        {
            MsgFacade.sendMsg(MsgFacade.MsgType.GetFreeColorSuccess, null, null);
        }

        curFreeColorCarIdx = -1;
        curFreeColorIdx = -1;
    }

    public static void getFreeTrialCar(int carIdx)
    {
        removeAllRewardListener();
        RiseSdkListener.OnRewardAdEvent += onFreeTrialCarSuccess;
        curFreeTrialCarIdx = carIdx;
        RiseSdk.Instance.ShowRewardAd(100);
    }

    /// <summary>
    /// Succeeds only with a pending trial car index, which is reset after the message is sent,
    /// whatever the outcome.
    /// </summary>
    static void onFreeTrialCarSuccess(bool success, int num)
    {
        RiseSdkListener.OnRewardAdEvent -= onFreeTrialCarSuccess;
        if (success && curFreeTrialCarIdx >= 0)
        {
            MsgFacade.sendMsg(MsgFacade.MsgType.GetFreeTrialCarSuccess, null, null);
        }

        curFreeTrialCarIdx = -1;
    }

    /// <summary>
    /// Resets all pending indices and detaches all five reward handlers; removing a handler that is
    /// not subscribed has no effect on a C# event.
    /// </summary>
    public static void removeAllRewardListener()
    {

        curFreeRepairCarIdx = -1;
        curFreeColorCarIdx = -1;
        curFreeColorIdx = -1;
        curFreeTrialCarIdx = -1;

        RiseSdkListener.OnRewardAdEvent -= onFreeGoldSuccess;
        RiseSdkListener.OnRewardAdEvent -= onFreeDiamondSuccess;
        RiseSdkListener.OnRewardAdEvent -= onFreeRepairSuccess;
        RiseSdkListener.OnRewardAdEvent -= onFreeColorSuccess;
        RiseSdkListener.OnRewardAdEvent -= onFreeTrialCarSuccess;

    }

    public static void submitDriverName(string nameStr)
    {
        LocalDB.updateDriverName(nameStr);
    }


    /// <summary>
    /// The redeem result arrives through cdKeyResult: success grants 20 diamonds and 10000 gold,
    /// and failure changes nothing.
    /// </summary>
    public static void getCDKeyReward(string key)
    {
        RedeemServer.Redeem(key, cdKeyResult);
    }

    static void cdKeyResult(bool state)
    {
        if (state)
        {
            LocalDB.updateDiamond(20);
            LocalDB.updateGold(10000);
        }
        else
        {

        }
    }

    /// <summary>
    /// Accepts only ASCII letters and digits and needs at least one character, so an empty string
    /// returns false.
    /// </summary>
    public static bool IsNumAndEnCh(string input)
    {
        string strRegex = "^[A-Za-z0-9]+$";
        Regex re = new Regex(strRegex);
        return re.IsMatch(input);
    }

    /// <summary>
    /// LocalDB supplies the extra-data JSON through the callback. Its "AB_Cars" list goes to
    /// LoadAB_Car and each "scenes" entry becomes a MatchLevel appended to
    /// XGameConfigs.instance.matchLevels. After all scenes are added, LoadReadJsonFromRAWSuccess is
    /// broadcast.
    /// </summary>
    void parseExtraData()
    {
        LocalDB.initExtraData((string extraData) =>
        {
            JSONObject json = new JSONObject(extraData);

            LoadAB_Car.Instance.ParseAB_CarJsonData(json["AB_Cars"].list);

            List<JSONObject> scenes = json["scenes"].list;

            XGameConfigs.MatchLevel level = null;
            XGameConfigs.Match[] matches = null;
            XGameConfigs.Match match = null;
            XGameConfigs.Racer[] racers = null;
            XGameConfigs.Racer racer = null;

            XGameConfigs.ObstacleAiCarSet[] obstacleAiCars = null;
            XGameConfigs.ObstacleAiCarSet obstacleAiCar = null;

            int i = 0, j = 0, k = 0, len_i = 0, len_j = 0, len_k = 0;

            JSONObject scene = null;

            List<JSONObject> levelList = null;

            JSONObject lvMatch = null;

            List<JSONObject> obstacleList = null;

            JSONObject obstacleJson = null;

            List<JSONObject> timeStarList = null;

            List<JSONObject> aiRacerList = null;

            JSONObject racerJson = null;

            int oldMatchLevelNum = XGameConfigs.instance.matchLevels.Count;
            for (i = 0, len_i = scenes.Count; i < len_i; i++)
            {
                scene = scenes[i];
                levelList = scene["Levels"].list;

                level = new XGameConfigs.MatchLevel();
                level.name = scene["SceneName"].str.ToString();
                level.unlockStarNum = (int)scene["UnlockStar"].n;
                level.saleCarIdx = (int)scene["SaleCarId"].n;
                level.saleCarLevelIdx = (int)scene["SaleCarLevelId"].n;
                level.saleCarOldPrice = scene["SaleCarOldPrice"].n;
                level.saleCarNewPrice = scene["SaleCarNewPrice"].n;
                level.unlockPrice.price = scene["UnlockPrice"].n;
                level.matchLevelVersion = scene["LevelVersion"].str;
                level.HotNum = (int)scene["hotNum"].n;
                // A price-type string outside the four cases leaves priceType at its existing
                // value; the match-type and car-rank switches below behave the same way.
                switch (scene["UnlockPriceType"].str)
                {
                    case "Gold":
                        {
                            level.unlockPrice.priceType = XGameConfigs.PriceType.Gold;
                            break;
                        }
                    case "Diamond":
                        {
                            level.unlockPrice.priceType = XGameConfigs.PriceType.Diamond;
                            break;
                        }
                    case "Money":
                        {
                            level.unlockPrice.priceType = XGameConfigs.PriceType.Money;
                            break;
                        }
                    case "Other":
                        {
                            level.unlockPrice.priceType = XGameConfigs.PriceType.Other;
                            break;
                        }
                }
                // Removes every backslash, so an escaped "\/" in the JSON becomes "/". Both images
                // are then requested at 128x128 with no callback.
                level.sceneBgUrl = scene["SceneBg"].str.Replace(@"\", "");
                level.matchBgUrl = scene["MatchBg"].str.Replace(@"\", "");

                AsyncImageDownload.Instance.downloadImage(level.sceneBgUrl, null, 128, 128);
                AsyncImageDownload.Instance.downloadImage(level.matchBgUrl, null, 128, 128);

                level.subPackage = scene["SubPackage"].str;
                level.subRefer = scene["SubRefer"].str;

                matches = new XGameConfigs.Match[levelList.Count];
                level.matches = matches;
                for (j = 0, len_j = levelList.Count; j < len_j; j++)
                {
                    lvMatch = levelList[j];
                    match = new XGameConfigs.Match();
                    matches[j] = match;
                    switch (lvMatch["Type"].str)
                    {
                        case "Classic":
                            {
                                match.type = XGameConfigs.MatchType.Classic;
                                break;
                            }
                        case "Elimination":
                            {
                                match.type = XGameConfigs.MatchType.Elimination;
                                break;
                            }
                        case "OneVsOne":
                            {
                                match.type = XGameConfigs.MatchType.OneVsOne;
                                break;
                            }
                        case "TimeTrail":
                            {
                                match.type = XGameConfigs.MatchType.TimeTrail;
                                break;
                            }
                        case "TestDrive":
                            {
                                match.type = XGameConfigs.MatchType.TestDrive;
                                break;
                            }
                    }

                    match.scene = lvMatch["LoadScene"].str;
                    match.showSceneName = lvMatch["ShowName"].str;
                    match.playerStartIdx = (int)lvMatch["PlayerStartIdx"].n;
                    match.unlockStarNum = (int)lvMatch["UnlockStarNum"].n;
                    match.lap = (int)lvMatch["Lap"].n;
                    match.needCarIdx = (int)lvMatch["NeedCarIdx"].n;
                    switch (lvMatch["NeedCarRank"].str)
                    {
                        case "S":
                            {
                                match.needCarRange = XGameConfigs.CarRange.S;
                                break;
                            }
                        case "A":
                            {
                                match.needCarRange = XGameConfigs.CarRange.A;
                                break;
                            }
                        case "B":
                            {
                                match.needCarRange = XGameConfigs.CarRange.B;
                                break;
                            }
                        case "C":
                            {
                                match.needCarRange = XGameConfigs.CarRange.C;
                                break;
                            }
                        case "D":
                            {
                                match.needCarRange = XGameConfigs.CarRange.D;
                                break;
                            }
                        case "None":
                            {
                                match.needCarRange = XGameConfigs.CarRange.None;
                                break;
                            }
                    }
                    // Obstacle and AI-racer lists are optional and skipped when null. TimeStar
                    // must hold at least three numbers, which fill timeStar[0] to timeStar[2].
                    obstacleList = lvMatch["ObstacleAiCars"].list;
                    if (obstacleList != null)
                    {
                        obstacleAiCars = new XGameConfigs.ObstacleAiCarSet[obstacleList.Count];
                        match.obstacleAiCars = obstacleAiCars;
                        for (k = 0, len_k = obstacleList.Count; k < len_k; k++)
                        {
                            obstacleJson = obstacleList[k];
                            obstacleAiCar = new XGameConfigs.ObstacleAiCarSet();
                            obstacleAiCars[k] = obstacleAiCar;
                            // LocalDB.intToBool converts the JSON numbers for Clockwise and
                            // Detectable into flags.
                            obstacleAiCar.clockwise = LocalDB.intToBool((int)obstacleJson["Clockwise"].n);
                            obstacleAiCar.detectable = LocalDB.intToBool((int)obstacleJson["Detectable"].n);
                        }
                    }
                    timeStarList = lvMatch["TimeStar"].list;
                    match.timeStar[0] = (int)timeStarList[0].n;
                    match.timeStar[1] = (int)timeStarList[1].n;
                    match.timeStar[2] = (int)timeStarList[2].n;
                    aiRacerList = lvMatch["AiRacers"].list;
                    if (aiRacerList != null)
                    {
                        // The racers array is assigned to the match and to the loop variable in
                        // one step, so each Racer filled below lands in match.racers.
                        match.racers = racers = new XGameConfigs.Racer[aiRacerList.Count];
                        for (k = 0, len_k = aiRacerList.Count; k < len_k; k++)
                        {
                            racerJson = aiRacerList[k];
                            racer = new XGameConfigs.Racer();
                            racers[k] = racer;
                            racer.carIndex = (int)racerJson["CarIndex"].n;
                            racer.performance = (int)racerJson["Performance"].n;
                            racer.topSpdLevel = (int)racerJson["TopSpdLv"].n;
                            racer.accLevel = (int)racerJson["AccLv"].n;
                            racer.nosSpdLevel = (int)racerJson["NosSpdLv"].n;
                            racer.handleLevel = (int)racerJson["HandleLv"].n;
                        }
                    }
                }
                XGameConfigs.instance.matchLevels.Add(level);
            }
            MsgFacade.sendMsg(MsgFacade.MsgType.LoadReadJsonFromRAWSuccess, null, null);
        });
    }

}

/// <summary>
/// Fills input from the same GameObject when it is not assigned in the inspector. Update then turns
/// the component off on its first frame, so no per-frame work continues.
/// </summary>
public class XInputDevice : MonoBehaviour
{
    public XCarButtonInput input;
    public KeyCode keycode;

    void Start()
    {
        if (input == null)
        {
            input = GetComponent<XCarButtonInput>();
        }
    }

    void Update()
    {
        enabled = false;
    }
}

/// <summary>
/// Editor-only marker drawn in the scene view: a red unit cube in Cube mode, or in Icon mode the
/// named gizmo icon, unscaled by distance. Nothing is drawn in Icon mode when iconName is empty.
/// </summary>
public class XNodeHandle : MonoBehaviour
{
    public enum Display
    {
        Cube, Icon
    }

    public Display displayMode;

    public string iconName;

    void OnDrawGizmos()
    {
        if (displayMode == Display.Cube)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawCube(transform.position, Vector3.one);
        }
        else if (displayMode == Display.Icon && string.IsNullOrEmpty(iconName) == false)
        {
            Gizmos.DrawIcon(transform.position, iconName, false);
        }
    }
}
