/*
 * Keeps the racing game's settings and player progress in Unity PlayerPrefs through one static
 * class, with a string constant naming each stored entry. init runs once at startup: it copies a
 * set of entries into public static fields, works out the daily login reward and whether the
 * calendar day is new, and subscribes to server extra data. After that, setters either update a
 * static field and its entry together or read and write PlayerPrefs directly. Per-car entries add
 * the car's configured name to a prefix, and per-level entries add the level numbers. Many setters
 * also feed XGlobal task and achievement counters.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System;
using System.Globalization;

/// <summary>
/// All members are static. The public fields below hold only their initializer defaults until init
/// has run, so code that reads them must run after init.
/// </summary>
public class LocalDB
{
    /// <summary>
    /// Fallback and lower bound for gold and diamond. init uses it as the default when no entry is
    /// stored, and updateGold and updateDiamond lift any result below it back up to it.
    /// </summary>
    public const int SALT = -928746;
    public const int HOTNUMLIMIT = 5000;

    private const string MUSIC_ON = "MusicOn";
    private const string SOUND_ON = "SoundOn";
    private const string MUSIC_VOL = "MusicVol";
    private const string SOUND_VOL = "SoundVol";
    private const string BEST_TIME = "BestTime";
    private const string SHAKE_SWITH = "ShakeSt";
    private const string BLUR_SWITH = "BlurSt";
    private const string CUR_CAR_IDX = "CurCar";
    private const string CAR_UNLOCKED = "CarUnlk";
    private const string GOLD = "Gold";
    private const string DIAMOND = "Diamond";
    private const string CAR_TOP_SPEED_LEVEL = "TopSpdLv";
    private const string CAR_ACC_LEVEL = "AccLv";
    private const string CAR_NOS_SPEED_LEVEL = "NosSpdLv";
    private const string CAR_HANDLE_LEVEL = "HandleLv";
    private const string LEVEL_UNLOCK = "LvUnlk";
    private const string TOTAL_STAR = "AllStar";
    private const string BIG_LEVEL_STAR = "BigLvStar";
    private const string SUB_LEVEL_STAR = "SubLvStar";
    private const string CONTROL_MODE = "CtrlMode";
    private const string FORCE_GUIDE = "ForceGd";
    private const string CUR_MAX_BIG_LV = "MaxBLv";
    private const string LAST_PLAY_SUB_LV = "LastSubLv";
    private const string CAR_MAINTAIN_START_TIME = "StartT";
    private const string CAR_MAINTAIN_NUM = "FixNum";
    private const string DAY_TASK_DATA = "DayTskIdx";
    private const string LAST_DAY = "LastDay";
    private const string LOGIN_DAY = ".loginDay";
    private const string LOGIN_DATE = ".loginDate";
    private const string DRIVER_NAME = "DrivNme";
    private const string VIP_LEVEL = "VipLv";
    private const string CAR_FULL_LEVEL = "CarFulLv";
    private const string LOGIN_REWARD_CAR = "RwdCar";
    private const string BIG_LV_FORCE_UNLOCK = "BigLvFOpn";
    private const string HIGH_QUALITY = "HighQua";
    private const string FIRST_START_TIME = "FirstT";
    private const string FREE_AD = "AdFree";
    private const string FACE_BOOK_GETTED = "FaceGet";
    private const string CAMERA_MODE = "CamMode";
    private const string TOTAL_BEST_SCORE = "TotlBstSc";
    private const string CAR_GIFT_STATE = "CarGftSt";
    private const string RANK_DATA = "RankDt";
    private const string FREE_REPAIR_COUNT = "FixFree";
    private const string FREE_COIN_COUNT = "CoinFree";
    private const string FREE_COIN_START_TIME = "CTimeFree";
    private const string FREE_DIAMOND_START_TIME = "DTimeFree";
    private const string LAST_PLAY_BIG_LV = "LastBLv";
    private const string VERSION_CODE = "VerCode";
    private const string PLAYER_RATED = "Rated";
    private const string GAME_EXTRA_DATA = "ExtDt";
    private const string GAME_EXTRA_DATA_VERSION = "VerExtDt";
    private const string GAME_AB_UP_LEVEL_STATE = "Ablevelstate";
    private const string GAME_AB_UP_LEVELVERSION_STATE = "AblevelVersionstate";
    private const string GAME_AB_CAR_UPSTATE = "gameabcarupstate";
    private const string Car_UP_STATE_ALL = "carupstateall";
    private const string Car_CUR_UP_STATE_COLOR = "carupstatecolor";
    private const string Car_CUR_UP_STATE_TAIL = "carupstatetail";
    private const string Car_CUR_UP_STATE_WHEEL = "carupstatewheel";
    private const string Car_CUR_NAME_REPAIR_VALUE = "curcarrepairvalue";
    /// <summary>
    /// Paint unlock keys join two prefixes. A per-paint unlock flag (prefix, car name, paint index)
    /// therefore never shares a key with the selected-paint entries, which use the single-prefix
    /// forms above.
    /// </summary>
    private const string CAR_COLOR_PAINT = Car_UP_STATE_ALL + Car_CUR_UP_STATE_COLOR;
    private const string CAR_TAIL_PAINT = Car_UP_STATE_ALL + Car_CUR_UP_STATE_TAIL;
    private const string CAR_WHEEL_PAINT = Car_UP_STATE_ALL + Car_CUR_UP_STATE_WHEEL;


    /// <summary>
    /// Each of these caches a stored entry. Setters that change one also write the same value to
    /// PlayerPrefs, so the cache and the storage stay in step.
    /// </summary>
    public static bool musicOn = true;
    public static bool soundOn = true;
    public static float musicVolume = 1;
    public static float soundVolume = 1;
    public static bool shockState = true;
    public static bool blurState = true;
    public static float gold = SALT;
    public static float diamond = SALT;
    public static int curCarIdx = 0;
    public static int totalStar = 0;
    public static bool isNewDay = true;
    public static LocalDB.ControlMode controlMode = ControlMode.Touch;
    public static bool hasForceGuide = true;
    /// <summary>
    /// -1 means no VIP level has been stored. updateVipLevel treats stored level 0 as the first VIP
    /// mission.
    /// </summary>
    public static int vipLv = -1;
    public static bool hasLoginReward = false;
    public static int loginDay = 0;
    public static bool hasFreeAd = false;
    public static int camMode = 0;
    /// <summary>
    /// Whole milliseconds. updateLevelBestTime replaces this when a new record converts to fewer
    /// milliseconds, so the starting value is beaten by any record below 3599000 ms.
    /// </summary>
    public static int totalBestScore = 3599000;
    public static string lastPlaySubLv = "00";
    /// <summary>
    /// Null when no rank entry has been stored, because init passes null as the default.
    /// </summary>
    public static string localRankData;
    public static int freeRepairCount;
    public static int freeCoinCount;
    /// <summary>
    /// Seconds since the epoch, kept as text. They stay "0" until a timer is started. The getters
    /// parse these cached strings, not PlayerPrefs, so they report "0" before init has loaded them.
    /// </summary>
    static string freeCoinStartTime = "0";
    static string freeDiamondStartTime = "0";
    public static int lastPlayBigLv = 0;
    public static bool isNewUpdatedVersion = false;

    /// <summary>
    /// Last accepted server extra-data JSON, loaded from PlayerPrefs by init. It is replaced only
    /// when the server sends a higher "version".
    /// </summary>
    static string extraData = string.Empty;
    /// <summary>
    /// Only one pending callback is held. A second initExtraData call before data arrives replaces
    /// the first, and the callback is cleared after it fires.
    /// </summary>
    static Action<string> getExtraDataCallBack;
    /// <summary>
    /// Set when the first non-empty extra-data result is accepted. From then on,
    /// initExtraDataServerResult ignores further results and initExtraData answers at once from the
    /// cache.
    /// </summary>
    public static bool extraDataGetted = false;

    public enum ControlMode
    {
        Touch,
        Tilt,
    }

    public enum UpStateCar
    {
        COLOR,
        TAIL,
        WHEEL
    }

    #region 基本设置
    /// <summary>
    /// Guards init so the loads, the login-reward decision and the event subscription happen once
    /// per run. clear does not reset it, so wiping PlayerPrefs does not reload the static fields.
    /// </summary>
    static bool hasInit = false;
    public static void init()
    {
        if(hasInit)
        {
            return;
        }
        hasInit = true;
        // Screen size is captured here once. XGlobal keeps the values from the moment init first
        // runs.
        XGlobal.screenW = Screen.width;
        XGlobal.screenH = Screen.height;

        musicVolume = PlayerPrefs.GetFloat(MUSIC_VOL, 1);
        soundVolume = PlayerPrefs.GetFloat(SOUND_VOL, 1);

        // Sound and music default to on when nothing is stored. intToBool turns any stored value
        // of 0 or less into false.
        musicOn = intToBool(PlayerPrefs.GetInt(MUSIC_ON, boolToInt(true)));
        soundOn = intToBool(PlayerPrefs.GetInt(SOUND_ON, boolToInt(true)));
        shockState = intToBool(PlayerPrefs.GetInt(SHAKE_SWITH, 1));
        // Shake defaults to on (1) and blur to off (0) when no choice has been saved.
        blurState = intToBool(PlayerPrefs.GetInt(BLUR_SWITH, 0));
        curCarIdx = PlayerPrefs.GetInt(CUR_CAR_IDX, 0);       
        gold = PlayerPrefs.GetFloat(GOLD, SALT);
        diamond = PlayerPrefs.GetFloat(DIAMOND, SALT);
        totalStar = PlayerPrefs.GetInt(TOTAL_STAR, 0);
        // Stored 0 or a missing entry gives Touch. Any other stored number gives Tilt, which
        // matches updateControlMode storing (int)mode.
        controlMode = PlayerPrefs.GetInt(CONTROL_MODE, 0) == 0 ? ControlMode.Touch : ControlMode.Tilt;
        hasForceGuide = intToBool(PlayerPrefs.GetInt(FORCE_GUIDE, boolToInt(true)));
        vipLv = PlayerPrefs.GetInt(VIP_LEVEL, -1);  

        // A missing entry counts as day 1. Values past 7 wrap back to 1: after updateLoginReward
        // has raised the day to 8, the next start shows day 1 again.
        loginDay = PlayerPrefs.GetInt(LOGIN_DAY, 1);
        if (loginDay > 7)
        {
            loginDay = 1;
        }

        DateTime today = DateTime.Today;

        // The sentinel text marks a device that has never claimed a login reward, because
        // updateLoginReward only writes this entry after a claim.
        string lastLoginTime = PlayerPrefs.GetString(LOGIN_DATE, "firstLogin");


        // The reward flag is recomputed on each start from the stored date and never carried over
        // from the previous run.
        hasLoginReward = false;

        if (lastLoginTime.Equals("firstLogin"))
        {
            hasLoginReward=true;
            loginDay = 1;
        }
        else
        {
            // updateLoginReward stores the date in the invariant culture's format, so a change of
            // the device's language or region does not change how it reads. A date in any other
            // format reads as DateTime.MinValue: a login long ago.
            DateTime lastLoginDateTime;
            DateTime.TryParse(lastLoginTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastLoginDateTime);


            // A later year resets the streak to day 1. Within the same year, only the reward flag
            // is raised and loginDay keeps its stored value; for example, last claim on day 40 and
            // today day 41 gives a reward on the stored day. A stored date in the future, such as
            // after the clock moved back, gives no reward.
            if (today.Year > lastLoginDateTime.Year)
            {
                hasLoginReward=true;                
                loginDay = 1;                
            }
            else if (today.Year == lastLoginDateTime.Year)
            {
                int dayOfToday = today.DayOfYear;
                int dayOfLast = lastLoginDateTime.DayOfYear;
                if (dayOfToday > dayOfLast)
                {
                    hasLoginReward = true;
                }
            }
        }

        // Must run before the free-count reset below, because that step reads the isNewDay value
        // this call sets.
        checkNewDay();

        // Big level 0 is marked unlocked on every start. Level 0 has no case in
        // updateBigLevelUnlocked's switch, so no mission counters move.
        updateBigLevelUnlocked(0, true);

        // getFirstStartTime returns -1 while no entry exists, so the first start time is written
        // only once.
        if (getFirstStartTime() < 0)
        {
            updateFirstStartTime();
        }

        // freeCoinCount and freeRepairCount are still at their initial 0 here, so the large
        // negative step clamps to 0 and stores 0. The loads below then read that 0, which resets
        // both counts each new day.
        if (isNewDay)
        {
            updateFreeCoinCount(-199998);
            updateFreeRepairCount(-199998);
        }
         
        hasFreeAd = LocalDB.intToBool(PlayerPrefs.GetInt(FREE_AD, 0));        

        camMode = PlayerPrefs.GetInt(CAMERA_MODE, 0);
        // A missing entry keeps the field's initializer value rather than 0.
        totalBestScore = PlayerPrefs.GetInt(TOTAL_BEST_SCORE, totalBestScore);
        localRankData = PlayerPrefs.GetString(RANK_DATA, null);
        freeRepairCount = PlayerPrefs.GetInt(FREE_REPAIR_COUNT, 0);
        freeCoinCount = PlayerPrefs.GetInt(FREE_COIN_COUNT, 0);
        freeCoinStartTime = PlayerPrefs.GetString(FREE_COIN_START_TIME, "0");
        freeDiamondStartTime = PlayerPrefs.GetString(FREE_DIAMOND_START_TIME, "0");
        lastPlaySubLv = PlayerPrefs.GetString(LAST_PLAY_SUB_LV, "00");
        lastPlayBigLv = PlayerPrefs.GetInt(LAST_PLAY_BIG_LV, 0);

        // A stored 0 or a missing entry means the update flag is set. updateNewUpdatedVersion
        // stores 0 for true and 1 for false.
        isNewUpdatedVersion = PlayerPrefs.GetInt(VERSION_CODE, 0) == 0;

        // Chained scheduling: the sign-in is queued with delay 4f, and the notice and sale checks
        // are queued with 2f only once that first action has run.
        DelayInvoke.delayDo(() => {
            signInIvyCloud();

            DelayInvoke.delayDo(() => {
                checkIvyNotice();
                checkIvyActiveSale();

            }, 2f);
        }, 4f);       

        // The cached JSON is loaded before subscribing, so the timeout fallback in initExtraData
        // can use it even when the server never answers.
        extraData = PlayerPrefs.GetString(GAME_EXTRA_DATA, string.Empty);
        RiseSdkListener.OnReceiveServerExtra += initExtraDataServerResult;
    }

    /// <summary>
    /// Writes pending PlayerPrefs changes to disk. The setters in this class only call the
    /// PlayerPrefs setters and leave flushing to this method.
    /// </summary>
    public static void save()
    {
        PlayerPrefs.Save(); 
    }

    /// <summary>
    /// Deletes every PlayerPrefs entry, not only this class's keys. The static fields keep their
    /// current values until the next run of the app.
    /// </summary>
    public static void clear()
    {
        PlayerPrefs.DeleteAll();
    }
    #endregion

    #region 爱维
    public static void signInIvyCloud()
    {
    }


    public static void checkIvyNotice()
    {
    }

    public static void checkIvyActiveSale()
    {
    }
    #endregion

    #region 音乐设置

    /// <summary>
    /// Moving the slider updates only memory. Below 0.05 the music counts as off (0.04 gives off,
    /// 0.05 gives on). saveAudioSet must be called to persist the change and apply it to
    /// AudioPlayer.
    /// </summary>
    public static void updateMusicVol(float vol)
    {
        musicVolume = vol;
        if (vol < 0.05)
        {
            musicOn = false;
        }
        else
        {
            musicOn = true;
        }
    }


    public static void updateSoundVol(float vol)
    {
        soundVolume = vol;
        if (vol < 0.05)
        {
            soundOn = false;
        }
        else
        {
            soundOn = true;
        }
    }

    /// <summary>
    /// Persists the four audio values and then pushes the on/off state to AudioPlayer.instance,
    /// which must already exist when this runs.
    /// </summary>
    public static void saveAudioSet()
    {
        PlayerPrefs.SetFloat(MUSIC_VOL, musicVolume);
        PlayerPrefs.SetFloat(SOUND_VOL, soundVolume);
        PlayerPrefs.SetInt(MUSIC_ON, boolToInt(musicOn));
        PlayerPrefs.SetInt(SOUND_ON, boolToInt(soundOn));

        AudioPlayer.instance.updateMusicState(LocalDB.musicOn);
        AudioPlayer.instance.updateSoundState(LocalDB.soundOn);
    }
    #endregion

    #region 具体关卡最好记录
    public static void updateLevelBestTime(int bigLv, int subLv, float time)
    {
        // 0 means no record yet, and then any time is saved. Otherwise a lower time wins, except
        // in Elimination matches, where a higher time wins. Because of the short-circuit,
        // XGlobal.instance.curCfgMatch is read only when an old record exists.
        float oldRecord = getLevelBestTime(bigLv, subLv);
        //竞速赛最好记录
        if(oldRecord==0||
            (oldRecord!=0&&(time < oldRecord && XGlobal.instance.curCfgMatch.type != XGameConfigs.MatchType.Elimination
            || time > oldRecord && XGlobal.instance.curCfgMatch.type == XGameConfigs.MatchType.Elimination)))
        {
            // The overall best is the smallest millisecond value among saved times of any match
            // type. For example, a time of 62.5 gives 62500, which replaces 3599000.
            if((int)(time*1000)<totalBestScore)
            {
                totalBestScore = (int)(time*1000);
                LocalDB.updateTotalBestScore(LocalDB.totalBestScore);
            }

            // The RewriteRecord counters move only when a previous record is replaced, not when
            // the first time for a level is set.
            if(oldRecord>0)
            {
                XGlobal.instance.updateAchieve(XGameConfigs.MissionType.RewriteRecord, 1);
                XGlobal.instance.updateTask(XGameConfigs.MissionType.RewriteRecord, 1);
            }
            // The key appends the two numbers as decimal text, so big level 2, sub level 3 gives
            // "BestTime23".
            PlayerPrefs.SetFloat(BEST_TIME + bigLv + subLv, time);
        }
    }

    /// <summary>
    /// Returns 0 when no time has been saved, which updateLevelBestTime treats as having no record.
    /// </summary>
    public static float getLevelBestTime(int bigLv, int subLv)
    {
        return PlayerPrefs.GetFloat(BEST_TIME + bigLv + subLv, 0);
    }
    #endregion

    #region 其他
    /// <summary>
    /// Any positive value is true. Zero and negative values are false.
    /// </summary>
    public static bool intToBool(int value)
    {
        if (value <= 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public static int boolToInt(bool state)
    {
        if (state)
        {
            return 1;
        }
        return 0;
    }

    public static void updateShockState(bool state)
    {
        shockState = state;
        PlayerPrefs.SetInt(SHAKE_SWITH, LocalDB.boolToInt(state));
    }

    public static void updateBlurState(bool state)
    {
        blurState = state;
        PlayerPrefs.SetInt(BLUR_SWITH, LocalDB.boolToInt(state));
    }

    /// <summary>
    /// Stores only the index. Callers pass the position in XGameConfigs.instance.cars.
    /// </summary>
    public static void updateCurCarIdx(int idx)
    {
        curCarIdx = idx;
        PlayerPrefs.SetInt(CUR_CAR_IDX, idx);
    }

    /// <summary>
    /// Counters and the tip fire only when the car goes from locked to unlocked, so repeat unlocks
    /// count once. The stored flag is written in all cases, so unlock false locks the car again.
    /// </summary>
    public static void updateCarUnlocked(int idx, bool unlock)
    {
        if(unlock && !isCarUnlocked(idx))
        {
            XGlobal.instance.updateTask(XGameConfigs.MissionType.TotalCar, 1);
            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.TotalCar, 1);

            // Adds one to the counter for the car's range. A range other than A, B, C, D or S adds
            // nothing beyond TotalCar.
            switch(XGameConfigs.instance.cars[idx].carRangeId)
            {
                case XGameConfigs.CarRange.A:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.ARangeCar, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.ARangeCar, 1);
                    break;
                case XGameConfigs.CarRange.B:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.BRangeCar, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.BRangeCar, 1);
                    break;
                case XGameConfigs.CarRange.C:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.CRangeCar, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.CRangeCar, 1);
                    break;
                case XGameConfigs.CarRange.D:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.DRangeCar, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.DRangeCar, 1);
                    break;
                case XGameConfigs.CarRange.S:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.SRangeCar, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.SRangeCar, 1);
                    break;
            }

            // The car at index 0 gets no "new car" tip. Every other newly unlocked car gets one.
            if (idx != 0)
            {
                TipManager.showTip(TipManager.TipMode.GetCar, idx);
            }
        }
        // Keyed by car name, so the flag follows the car even if its index in the config list
        // changes.
        PlayerPrefs.SetInt(CAR_UNLOCKED + XGameConfigs.instance.cars[idx].name, boolToInt(unlock));          
    }

    /// <summary>
    /// Finds the car's index by exact name. If no name matches, curidx stays 0 and the call acts on
    /// the car at index 0.
    /// </summary>
    public static void updateCarUnlockedbyOnlyGift(string carname, bool unlock)
    {
        int curidx = 0;
        for (int i = 0; i < XGameConfigs.instance.cars.Count; i++)
        {
            if (XGameConfigs.instance.cars[i].name == carname)
            {
                curidx = i;
                break;
            }
        }
      
        // Same counters, tip and stored flag as updateCarUnlocked, using the index found above.
        if (unlock && !isCarUnlocked(curidx))
        {
            XGlobal.instance.updateTask(XGameConfigs.MissionType.TotalCar, 1);
            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.TotalCar, 1);

            switch (XGameConfigs.instance.cars[curidx].carRangeId)
            {
                case XGameConfigs.CarRange.A:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.ARangeCar, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.ARangeCar, 1);
                    break;
                case XGameConfigs.CarRange.B:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.BRangeCar, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.BRangeCar, 1);
                    break;
                case XGameConfigs.CarRange.C:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.CRangeCar, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.CRangeCar, 1);
                    break;
                case XGameConfigs.CarRange.D:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.DRangeCar, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.DRangeCar, 1);
                    break;
                case XGameConfigs.CarRange.S:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.SRangeCar, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.SRangeCar, 1);
                    break;
            }

            if (curidx != 0)
            {
                TipManager.showTip(TipManager.TipMode.GetCar, curidx);
            }
        }
        PlayerPrefs.SetInt(CAR_UNLOCKED + XGameConfigs.instance.cars[curidx].name, boolToInt(unlock));
    }

    /// <summary>
    /// Writes the unlock flag under the given name with no mission counters, no tip and no check
    /// that the name is configured.
    /// </summary>
    public static void setcar_unlocked(string value, bool unlock)
    {
        PlayerPrefs.SetInt(CAR_UNLOCKED + value, boolToInt(unlock));
    }
    /// <summary>
    /// Negative indexes return false without touching the config list. Other indexes are looked up
    /// by name, and a missing entry reads as locked.
    /// </summary>
    public static bool isCarUnlocked(int idx)
    {
        if(idx<0)
        {
            return false;
        }
        return intToBool(PlayerPrefs.GetInt(CAR_UNLOCKED + XGameConfigs.instance.cars[idx].name, 0));
    }
    /// <summary>
    /// Reads the same key that updateCarUnlocked writes, so it agrees with isCarUnlocked for
    /// configured car names.
    /// </summary>
    public static bool isCarUnlockedbyName(string carName)
    {        
        return intToBool(PlayerPrefs.GetInt(CAR_UNLOCKED + carName, 0));
    }

    /// <summary>
    /// Positive amounts show a tip with {tmp} replaced by the amount. Zero and negative amounts
    /// change the balance silently.
    /// </summary>
    public static void updateGold(float addNum)
    {
        if (addNum > 0)
        {
            TipManager.showTip(TipManager.TipMode.Normal, XGlobal.XReadOnly.GET_COIN_TIP.Replace("{tmp}", addNum.ToString()));
        }
        gold = gold + addNum;
        // For example, with gold at SALT+200 and addNum -500, the sum falls below SALT and is
        // stored as SALT.
        if (gold < SALT)
        {
            gold = SALT;
        }

        PlayerPrefs.SetFloat(GOLD, gold);
    }

    /// <summary>
    /// Same rules as updateGold: a tip for gains, a floor at SALT, and an immediate write to
    /// PlayerPrefs.
    /// </summary>
    public static void updateDiamond(float addNum)
    {
        if (addNum > 0)
        {
            TipManager.showTip(TipManager.TipMode.Normal, XGlobal.XReadOnly.GET_DIAMOND_TIP.Replace("{tmp}", addNum.ToString()));
        }
        diamond = diamond + addNum;
        if (diamond < SALT)
        {
            diamond = SALT;
        }

        PlayerPrefs.SetFloat(DIAMOND, diamond);
    }

    /// <summary>
    /// The four upgrade levels are stored per car name with no range check. Callers decide the
    /// allowed levels.
    /// </summary>
    public static void updateCarTopSpeedLevel(int carIdx, int level)
    {
        PlayerPrefs.SetInt(CAR_TOP_SPEED_LEVEL + XGameConfigs.instance.cars[carIdx].name, level);
    }

    public static void updateCarAccLevel(int carIdx, int level)
    {
        PlayerPrefs.SetInt(CAR_ACC_LEVEL + XGameConfigs.instance.cars[carIdx].name, level);
    }

    public static void updateCarNosSpeedLevel(int carIdx, int level)
    {
        PlayerPrefs.SetInt(CAR_NOS_SPEED_LEVEL + XGameConfigs.instance.cars[carIdx].name, level);
    }

    public static void updateCarHandleLevel(int carIdx, int level)
    {
        PlayerPrefs.SetInt(CAR_HANDLE_LEVEL + XGameConfigs.instance.cars[carIdx].name, level);
    }

    /// <summary>
    /// A car that has never been upgraded reads 0 for each of the four stats.
    /// </summary>
    public static int getCarTopSpeedLevel(int carIdx)
    {
        return PlayerPrefs.GetInt(CAR_TOP_SPEED_LEVEL + XGameConfigs.instance.cars[carIdx].name, 0);
    }

    public static int getCarAccLevel(int carIdx)
    {
        return PlayerPrefs.GetInt(CAR_ACC_LEVEL + XGameConfigs.instance.cars[carIdx].name, 0);
    }

    public static int getCarNosSpeedLevel(int carIdx)
    {
        return PlayerPrefs.GetInt(CAR_NOS_SPEED_LEVEL + XGameConfigs.instance.cars[carIdx].name, 0);
    }

    public static int getCarHandleLevel(int carIdx)
    {
        return PlayerPrefs.GetInt(CAR_HANDLE_LEVEL + XGameConfigs.instance.cars[carIdx].name, 0);
    }

    /// <summary>
    /// Big levels that were never written read as locked, except level 0, which init unlocks on
    /// every start.
    /// </summary>
    public static bool isBigLevelUnlocked(int bigLv)
    {
        return intToBool(PlayerPrefs.GetInt(LEVEL_UNLOCK + bigLv, 0));
    }

    /// <summary>
    /// Stores the flag and then, on unlock, bumps the matching mission. The case numbers are
    /// zero-based while the mission names count from 1, so case 1 moves UnlockLevel2. Counters move
    /// on each call with unlock true, which is why updateSubLevelStar checks isBigLevelUnlocked
    /// first.
    /// </summary>
    public static void updateBigLevelUnlocked(int bigLv, bool unlock)
    {
        PlayerPrefs.SetInt(LEVEL_UNLOCK + bigLv, boolToInt(unlock));

        if (unlock)
        {
            switch (bigLv)
            {
                case 1:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.UnlockLevel2, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.UnlockLevel2, 1);
                    break;
                case 2:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.UnlockLevel3, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.UnlockLevel3, 1);
                    break;
                case 3:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.UnlockLevel4, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.UnlockLevel4, 1);
                    break;
                case 4:
                    XGlobal.instance.updateTask(XGameConfigs.MissionType.UnlockLevel5, 1);
                    XGlobal.instance.updateAchieve(XGameConfigs.MissionType.UnlockLevel5, 1);
                    break;
            }
        }
    }
    #region 更新的部分
    /// <summary>
    /// Stores which colour, tail or wheel option the car currently uses. A negative car index
    /// writes nothing.
    /// </summary>
    public static void updateCarCurSTATE(int carIdx, int stateIdx,UpStateCar upstate)
    {
        if(carIdx<0)
        {
            return;
        }
        if(upstate==UpStateCar.COLOR)
        {
            PlayerPrefs.SetInt(Car_CUR_UP_STATE_COLOR + XGameConfigs.instance.cars[carIdx].name, stateIdx);
         
        }
        else if(upstate==UpStateCar.TAIL)
        {
            PlayerPrefs.SetInt(Car_CUR_UP_STATE_TAIL + XGameConfigs.instance.cars[carIdx].name, stateIdx);
        }
        else if (upstate == UpStateCar.WHEEL)
        {
            PlayerPrefs.SetInt(Car_CUR_UP_STATE_WHEEL + XGameConfigs.instance.cars[carIdx].name, stateIdx);
        }
    }

    /// <summary>
    /// -1 means no option has been chosen for that part, or the car index is negative.
    /// </summary>
    public static int getCarCurSTATE(int carIdx,UpStateCar upstate)
    {
        if (carIdx < 0)
        {
            return -1;
        }
        if (upstate == UpStateCar.COLOR)
        
        {
            return PlayerPrefs.GetInt(Car_CUR_UP_STATE_COLOR + XGameConfigs.instance.cars[carIdx].name, -1);
        }
        else  if (upstate == UpStateCar.TAIL)
        {
            return PlayerPrefs.GetInt(Car_CUR_UP_STATE_TAIL + XGameConfigs.instance.cars[carIdx].name, -1);
        }
        else if (upstate == UpStateCar.WHEEL)
        {
            return PlayerPrefs.GetInt(Car_CUR_UP_STATE_WHEEL + XGameConfigs.instance.cars[carIdx].name, -1);
        }
        else
        {
            return -1;
        }        
    }
    #endregion

    /// <summary>
    /// Only an improvement on the stored stars for the sub level changes anything. An equal or
    /// lower count leaves all totals untouched.
    /// </summary>
    public static void updateSubLevelStar(int bigLv, int subLv, int starCount)
    {
        int oldSubLevelStar = PlayerPrefs.GetInt(SUB_LEVEL_STAR + bigLv + subLv, 0);
        if (starCount > oldSubLevelStar)
        {
            PlayerPrefs.SetInt(SUB_LEVEL_STAR + bigLv + subLv, starCount);
            // Only the gain is added: going from 1 to 3 stars adds 2 to totalStar. totalStar must
            // already hold the value init loaded.
            totalStar += starCount - oldSubLevelStar;
                        
            List<XGameConfigs.MatchLevel> levels = XGameConfigs.instance.matchLevels;
            int oldBigLevelStar = getBigLevelStar(bigLv);
            // Each match is worth at most 3 stars, so a big level with 5 matches has 15.
            int starNum = levels[bigLv].matches.Length * 3;
            // Fires the Perfect mission once, when the big level's total crosses its maximum. For
            // example, 14 of 15 plus a gain of 1 reaches 15. Big levels past 4 have no case.
            if (oldBigLevelStar < starNum && oldBigLevelStar + starCount - oldSubLevelStar >= starNum)
            {
                switch (bigLv)
                {
                    case 0:
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.PerfectLevel1, 1); 
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.PerfectLevel1, 1);
                        break;
                    case 1:
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.PerfectLevel2, 1); 
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.PerfectLevel2, 1);
                        break;
                    case 2:
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.PerfectLevel3, 1); 
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.PerfectLevel3, 1);
                        break;
                    case 3:
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.PerfectLevel4, 1); 
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.PerfectLevel4, 1);
                        break;
                    case 4:
                        XGlobal.instance.updateTask(XGameConfigs.MissionType.PerfectLevel5, 1);
                        XGlobal.instance.updateAchieve(XGameConfigs.MissionType.PerfectLevel5, 1);
                        break;
                }
            }

            PlayerPrefs.SetInt(TOTAL_STAR, totalStar);
            // Big-level stars are stored as a running sum, not recomputed from sub levels, so they
            // stay correct only if every star change goes through this method.
            PlayerPrefs.SetInt(BIG_LEVEL_STAR + bigLv, oldBigLevelStar + starCount - oldSubLevelStar);

            int oldBigLv = getCurMaxBigLv();
            // Unlocks every locked big level whose star requirement totalStar now meets. Scanning
            // from the highest index means the first unlock found raises the stored max, and lower
            // ones never exceed it.
            for (int j = levels.Count - 1; j >= 0; j--)
            {
                if(!isBigLevelUnlocked(j) && totalStar >= levels[j].unlockStarNum)
                {
                    updateBigLevelUnlocked(j, true);

                    if(j>oldBigLv)
                    {
                        oldBigLv = j;
                        updateCurMaxBigLv(j);
                    }
                }
            }
           
            // Task and achievement counters get the same gain that was added to totalStar.
            XGlobal.instance.updateTask(XGameConfigs.MissionType.TotalStar, starCount-oldSubLevelStar);
            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.TotalStar, starCount - oldSubLevelStar);
        }
    }

    public static int getSubLevelStar(int bigLv, int subLv)
    {
        return PlayerPrefs.GetInt(SUB_LEVEL_STAR + bigLv + subLv, 0);
    }

    /// <summary>
    /// Returns the running sum kept by updateSubLevelStar, or 0 when none has been stored.
    /// </summary>
    public static int getBigLevelStar(int bigLv)
    {
        return PlayerPrefs.GetInt(BIG_LEVEL_STAR + bigLv, 0);
    }

    /// <summary>
    /// Stores the enum as its integer (Touch 0, Tilt 1), which init maps back.
    /// </summary>
    public static void updateControlMode(ControlMode mode)
    {
        LocalDB.controlMode = mode;
        PlayerPrefs.SetInt(CONTROL_MODE, (int)mode);
    }

    public static void updateForceGuide(bool has)
    {
        hasForceGuide = has;
        PlayerPrefs.SetInt(FORCE_GUIDE, LocalDB.boolToInt(has));
    }


    /// <summary>
    /// Highest big level unlocked so far through star totals. It defaults to 0 and is raised by
    /// updateSubLevelStar.
    /// </summary>
    public static int getCurMaxBigLv()
    {
        return PlayerPrefs.GetInt(CUR_MAX_BIG_LV, 0);
    }

    public static void updateCurMaxBigLv(int bigLv)
    {
        PlayerPrefs.SetInt(CUR_MAX_BIG_LV, bigLv);
    }

    public static void updateLastPlaySubLv(int bigLv, int subLv)
    {
        // Joins the numbers as text, so (2, 3) gives "23", which is the format of the "00"
        // default.
        lastPlaySubLv = bigLv + string.Empty + subLv;
        PlayerPrefs.SetString(LAST_PLAY_SUB_LV, lastPlaySubLv);
    }

    public static void updateLastPlayBigLv(int bigLv)
    {
        lastPlayBigLv = bigLv;
        PlayerPrefs.SetInt(LAST_PLAY_BIG_LV, bigLv);
    }
    #endregion

    #region 车辆维修
    public static void startMaintainCar(int carIdx)
    {
        // Ticks are 100-nanosecond units, so dividing by 10,000,000 gives whole seconds between
        // now and the epoch converted to local time. The result is stored as text.
        long curTime = (System.DateTime.Now.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0)).Ticks) / 10000000;

        PlayerPrefs.SetString(CAR_MAINTAIN_START_TIME + XGameConfigs.instance.cars[carIdx].name, curTime.ToString());
    }

    public static long getCarStartMaintainTime(int carIdx)
    {
        // Parses the stored seconds. "0" is returned when the car has never started maintenance.
        return long.Parse(PlayerPrefs.GetString(CAR_MAINTAIN_START_TIME + XGameConfigs.instance.cars[carIdx].name, "0"));
    }

    /// <summary>
    /// Adds the change to the stored count and keeps the result between 0 and
    /// XGlobal.XReadOnly.MAX_MAINTAIN_NUM. For example, a stored 2 plus -5 gives 0.
    /// </summary>
    public static void updateCarReducedMaintainNum(int carIdx, int reducedMaintainNum)
    {
        reducedMaintainNum += getCarReducedMaintainNum(carIdx); 

        if (reducedMaintainNum <= 0)
        {
            reducedMaintainNum = 0;
            // When the count reaches zero, the car's start-time entry is overwritten with 0 as
            // well.
            PlayerPrefs.SetFloat(CAR_MAINTAIN_START_TIME + XGameConfigs.instance.cars[carIdx].name, 0);
        }
        else if(reducedMaintainNum > XGlobal.XReadOnly.MAX_MAINTAIN_NUM)
        {
            reducedMaintainNum = XGlobal.XReadOnly.MAX_MAINTAIN_NUM;
        }

        PlayerPrefs.SetInt(CAR_MAINTAIN_NUM + XGameConfigs.instance.cars[carIdx].name, reducedMaintainNum);
    }

    public static int getCarReducedMaintainNum(int carIdx)
    {
        return PlayerPrefs.GetInt(CAR_MAINTAIN_NUM + XGameConfigs.instance.cars[carIdx].name, 0);
    }
    #endregion

    #region 每日和成就任务相关
    public static int getMissionProgress(XGameConfigs.MissionType mission, MissionDlg.ContentType dlgType, int idx)
    {
        // The key is content type, mission name and index as text. updateMissionProgress uses the
        // same order, and a missing entry reads as 0.
        return PlayerPrefs.GetInt(dlgType + mission.ToString() + idx, 0);
    }
    public static void updateMissionProgress(XGameConfigs.MissionType mission, MissionDlg.ContentType dlgType, int idx, int addNum)
    {
        // Progress never drops below 0, so a large negative addNum clears it.
        int newHitNum = getMissionProgress(mission, dlgType, idx) + addNum;
        if (newHitNum <= 0)
        {
            newHitNum = 0;
        }
        PlayerPrefs.SetInt(dlgType + mission.ToString() + idx, newHitNum);
    }

    public static bool isMissionRewardGetted(XGameConfigs.MissionType mission, MissionDlg.ContentType dlgType, int idx)
    {
        // The reward flag puts the mission before the content type, the reverse of the progress
        // key, so the two entries for one mission never share a key.
        return intToBool(PlayerPrefs.GetInt((mission + dlgType.ToString() + idx), 0));
    }
    public static void updateMissionRewardGetted(XGameConfigs.MissionType mission, MissionDlg.ContentType dlgType, int idx, bool state)
    {
        PlayerPrefs.SetInt(mission + dlgType.ToString() + idx, boolToInt(state));
        if (state)
        {
            // Claiming a reward makes XGlobal recheck mission progress. Clearing the flag does
            // not.
            XGlobal.instance.checkMissionProgress();
        }
    }
    #endregion

    #region 每日任务
    /// <summary>
    /// The daily task data is stored as an opaque string. An empty string means none has been
    /// stored.
    /// </summary>
    public static string getDayTaskIdx()
    {
        return PlayerPrefs.GetString(DAY_TASK_DATA, string.Empty);
    }
    public static void setDayTaskIdx(string taskData)
    {
        PlayerPrefs.SetString(DAY_TASK_DATA, taskData);
    }

    /// <summary>
    /// Compares today with the stored year and day of year. A new day is recorded at once, so only
    /// the first init of a day sees isNewDay true.
    /// </summary>
    static void checkNewDay()
    {
        isNewDay = true;

        // With no entry, the default "0,0" makes any real date count as a new day.
        string[] lastDayDatas = PlayerPrefs.GetString(LAST_DAY, "0,0").Split(',');

        int lastYear = int.Parse(lastDayDatas[0]);
        int lastDayOfYear = int.Parse(lastDayDatas[1]);

        DateTime curDate = System.DateTime.Now;
        int year = curDate.Year;
        int dayOfYear = curDate.DayOfYear;

        // The day is new only when it is later in the same year or in a later year. A stored date
        // ahead of today, such as after the clock moved back, is not new.
        if (year < lastYear || (year == lastYear && dayOfYear <= lastDayOfYear))
        {
            isNewDay = false;
        }

        if (isNewDay)
        {
            // Stored as "year,dayOfYear", the exact format parsed above.
            PlayerPrefs.SetString(LAST_DAY, year + "," + dayOfYear);
        }
    }
    #endregion

    #region 首日登陆奖励
    /// <summary>
    /// Passing false means the reward has been taken: the streak day advances and today's date is
    /// recorded, so init grants nothing more until a later day. Passing true changes only the
    /// in-memory flag.
    /// </summary>
    public static void updateLoginReward(bool hasReward)
    {
        hasLoginReward = hasReward;

        if(!hasReward)
        {
            loginDay++;
            PlayerPrefs.SetInt(LOGIN_DAY, loginDay);
            // Uses the invariant culture so the TryParse in init reads the date back the same way.
            PlayerPrefs.SetString(LOGIN_DATE, System.DateTime.Today.ToString(CultureInfo.InvariantCulture));

        }
    }
    #endregion

    #region 驾驶员名字
    public static void updateDriverName(string name)
    {
        PlayerPrefs.SetString(DRIVER_NAME, name);
    }

    public static string getDriverName()
    {
        // Players who never set a name get XGlobal.XReadOnly.DEFAULT_PLAYER_NAME.
        return PlayerPrefs.GetString(DRIVER_NAME, XGlobal.XReadOnly.DEFAULT_PLAYER_NAME);
    }
    #endregion

    #region 车辆涂装相关
    /// <summary>
    /// The PlayerPrefs.GetInt overload with no default returns 0 for a missing key, so paints never
    /// unlocked read as locked.
    /// </summary>
    public static bool isCarStateUnlocked(int carIdx, int stateIdx,UpStateCar state)
    {
        if(carIdx<0)
        {
            return false;
        }
        if (state==UpStateCar.COLOR)
        {
            return intToBool(PlayerPrefs.GetInt(CAR_COLOR_PAINT + XGameConfigs.instance.cars[carIdx].name + stateIdx));
        }
        else if(state==UpStateCar.TAIL)
        {
            return intToBool(PlayerPrefs.GetInt(CAR_TAIL_PAINT + XGameConfigs.instance.cars[carIdx].name + stateIdx));
        }
        else if (state == UpStateCar.WHEEL)
        {
            return intToBool(PlayerPrefs.GetInt(CAR_WHEEL_PAINT + XGameConfigs.instance.cars[carIdx].name + stateIdx));
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Writes the unlock flag for one paint index of one part. A negative car index writes nothing.
    /// </summary>
    public static void updateCarStateUnlocked(int carIdx, int stateIdx, bool unlock, UpStateCar state)
    {
        if(carIdx<0)
        {
            return;
        }
        if (state==UpStateCar.COLOR)
        {
            PlayerPrefs.SetInt(CAR_COLOR_PAINT + XGameConfigs.instance.cars[carIdx].name + stateIdx, boolToInt(unlock));
        }
        else if(state==UpStateCar.TAIL)
        {
            PlayerPrefs.SetInt(CAR_TAIL_PAINT + XGameConfigs.instance.cars[carIdx].name + stateIdx, boolToInt(unlock));
        }
        else if (state == UpStateCar.WHEEL)
        {
            PlayerPrefs.SetInt(CAR_WHEEL_PAINT + XGameConfigs.instance.cars[carIdx].name + stateIdx, boolToInt(unlock));
        }
    }
    #endregion

    #region vip
    /// <summary>
    /// Stores the level and bumps the VIP mission for it, with level 0 counting as Vip1. Counters
    /// move on every call, even for a repeated level, and levels past 4 have no case.
    /// </summary>
    public static void updateVipLevel(int lv)
    {
        vipLv = lv;
        PlayerPrefs.SetInt(VIP_LEVEL, lv); 
      
        switch(lv)
        {
            case 0:
                XGlobal.instance.updateTask(XGameConfigs.MissionType.Vip1, 1);
                XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Vip1, 1);
                break;
            case 1:
                XGlobal.instance.updateTask(XGameConfigs.MissionType.Vip2, 1);
                XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Vip2, 1);
                break;
            case 2:
                XGlobal.instance.updateTask(XGameConfigs.MissionType.Vip3, 1);
                XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Vip3, 1);
                break;
            case 3:
                XGlobal.instance.updateTask(XGameConfigs.MissionType.Vip4, 1);
                XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Vip4, 1);
                break;
            case 4:
                XGlobal.instance.updateTask(XGameConfigs.MissionType.Vip5, 1);
                XGlobal.instance.updateAchieve(XGameConfigs.MissionType.Vip5, 1);
                break;
        }
    }
    #endregion

    #region 车辆满级
    /// <summary>
    /// Marking a car full bumps FullLevelCar on each call with true. Clearing the flag leaves the
    /// counters alone.
    /// </summary>
    public static void updateCarFullLv(int carIdx, bool full)
    {
        PlayerPrefs.SetInt(CAR_FULL_LEVEL + XGameConfigs.instance.cars[carIdx].name, boolToInt(full));
        if(full)
        {
            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.FullLevelCar, 1);
            XGlobal.instance.updateTask(XGameConfigs.MissionType.FullLevelCar, 1);
        }
    }

    public static bool isCarFullLv(int carIdx)
    {
        return intToBool(PlayerPrefs.GetInt(CAR_FULL_LEVEL + XGameConfigs.instance.cars[carIdx].name, 0));
    }
    #endregion

    #region 第七天登陆奖励
    /// <summary>
    /// One flag per login day number, read as false until set.
    /// </summary>
    public static bool loginRewardCar(int loginDay)
    {
        return intToBool(PlayerPrefs.GetInt(LOGIN_REWARD_CAR + loginDay, 0));
    }

    public static void updateLoginRewardCar(int loginDay, bool rewardCar)
    {
        PlayerPrefs.SetInt(LOGIN_REWARD_CAR + loginDay, boolToInt(rewardCar));            
    }
    #endregion
    #region 第五级强制解锁
    /// <summary>
    /// A per-big-level flag kept apart from the star-based unlock entries. isBigLevelUnlocked does
    /// not read it.
    /// </summary>
    public static void updateBigLevelForceUnlocked(int bigLv,bool forceUnlock)
    {
        PlayerPrefs.SetInt(BIG_LV_FORCE_UNLOCK + bigLv, boolToInt(forceUnlock));
    }
    public static bool isBigLevelForceUnlocked(int bigLv)
    {
        return intToBool(PlayerPrefs.GetInt(BIG_LV_FORCE_UNLOCK + bigLv, 0));
    }
    #endregion
    #region 画质
    /// <summary>
    /// Defaults to high quality (1) when no choice has been saved.
    /// </summary>
    public static bool isHightQuality()
    {
        return intToBool(PlayerPrefs.GetInt(HIGH_QUALITY, 1));   
    }
    public static void updateHighQuality(bool high)
    {
        PlayerPrefs.SetInt(HIGH_QUALITY, boolToInt(high)); 
    }
    #endregion

    #region 游戏最初开始的时间
    public static void updateFirstStartTime()
    {
        // Same seconds formula as startMaintainCar. init calls this only while getFirstStartTime
        // still returns -1.
        long curTime = (System.DateTime.Now.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0)).Ticks) / 10000000;
        PlayerPrefs.SetString(FIRST_START_TIME, curTime.ToString());
    }
    public static long getFirstStartTime()
    {
        // "-1" is returned when the entry is missing, which init uses to detect the first start.
        return long.Parse(PlayerPrefs.GetString(FIRST_START_TIME, "-1"), CultureInfo.InvariantCulture);
    }
    #endregion

    #region 广告
    /// <summary>
    /// Turning ads off also closes the banner at once through RiseSdk. Turning them on only stores
    /// the flag.
    /// </summary>
    public static void updateFreeAd(bool state)
    {
        if (state)
        {
            RiseSdk.Instance.CloseBanner();          
        }

        hasFreeAd = state;
        PlayerPrefs.SetInt(FREE_AD, boolToInt(state));
    }
    #endregion

    #region face book
    public static bool hasFaceBookReward()
    {
        // Defaults to 1, so the reward counts as available until updateFaceBookReward(false) is
        // stored.
        return intToBool(PlayerPrefs.GetInt(FACE_BOOK_GETTED, 1));
    }
    public static void updateFaceBookReward(bool state)
    {
        PlayerPrefs.SetInt(FACE_BOOK_GETTED, boolToInt(state));
    }
    #endregion

    #region 镜头相关
    public static void updateCamMode(int mode)
    {
        camMode = mode;
        PlayerPrefs.SetInt(CAMERA_MODE, mode);
    }
    #endregion

    #region 竞速赛最好记录
    /// <summary>
    /// Milliseconds, as computed in updateLevelBestTime.
    /// </summary>
    public static void updateTotalBestScore(int time)
    {
        totalBestScore = time;
        PlayerPrefs.SetInt(TOTAL_BEST_SCORE, time);
    }
    #endregion

    #region 赠送车辆状态
    public static void updateCarGiftState(int giftIdx,bool has)
    {
        PlayerPrefs.SetInt(CAR_GIFT_STATE + giftIdx, boolToInt(has)); 
    }
    /// <summary>
    /// Reconciles the stored flag with the cars actually owned. Gift 0 is available while the
    /// single car named in case 0 is locked. Gift 1 is available while any of the three named cars
    /// is locked. Other indexes keep their stored value, which defaults to available.
    /// </summary>
    public static bool getCarGiftState(int giftIdx)
    {
        bool res = intToBool(PlayerPrefs.GetInt(CAR_GIFT_STATE + giftIdx, 1));
        if(res)
        {
            switch(giftIdx)
            {
                case 0:
                    if(LocalDB.isCarUnlockedbyName("911"))
                    {
                        res = false;
                    }
                    break;
                case 1:
                    if(LocalDB.isCarUnlockedbyName("Veneno") && LocalDB.isCarUnlockedbyName("Veyron") && LocalDB.isCarUnlockedbyName("Lykan"))
                    {
                        res = false;
                    }
                    break;
            }
        }
        else
        {
            switch (giftIdx)
            {
                case 0:
                    if (!LocalDB.isCarUnlockedbyName("911"))
                    {
                        res = true;
                    }
                    break;
                case 1:
                    if (!LocalDB.isCarUnlockedbyName("Veneno") || !LocalDB.isCarUnlockedbyName("Veyron") || !LocalDB.isCarUnlockedbyName("Lykan"))
                    {
                        res = true;
                    }
                    break;
            }
        }
        // The reconciled value is written back on each read, so the stored flag follows later
        // unlocks.
        LocalDB.updateCarGiftState(giftIdx, res);

        return res;
    }
    #endregion

    #region 本地排行榜数据
    /// <summary>
    /// Keeps the rank data as an opaque string, both in memory and in PlayerPrefs.
    /// </summary>
    public static void updateLocalRankData(string data)
    {
        localRankData = data;
        PlayerPrefs.SetString(RANK_DATA, data);
    }
    #endregion

    #region LocalFreeCoin
    /// <summary>
    /// Records the start time as seconds text, both in memory and in PlayerPrefs, then raises the
    /// free coin count by one.
    /// </summary>
    public static void startFreeCoinTime()
    {
        long curTime = (System.DateTime.Now.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0)).Ticks) / 10000000;

        freeCoinStartTime = curTime.ToString();
        PlayerPrefs.SetString(FREE_COIN_START_TIME, freeCoinStartTime);

        updateFreeCoinCount(1);
    }

    /// <summary>
    /// Parses the in-memory copy, which is "0" until a timer starts or init loads a stored value.
    /// </summary>
    public static long getFreeCoinStartTime()
    {
        return long.Parse(freeCoinStartTime);
    }

    /// <summary>
    /// Records its own start time under a separate key, using the same seconds formula.
    /// </summary>
    public static void startFreeDiamondTime()
    {
        long curTime = (System.DateTime.Now.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0)).Ticks) / 10000000;

        freeDiamondStartTime = curTime.ToString();
        PlayerPrefs.SetString(FREE_DIAMOND_START_TIME, freeDiamondStartTime);

        updateFreeCoinCount(1);
    }

    public static long getFreeDiamondStartTime()
    {
        return long.Parse(freeDiamondStartTime);
    }

    /// <summary>
    /// Keeps the count at zero or above and stores it. init relies on the clamp to reset the count
    /// each new day.
    /// </summary>
    static void updateFreeCoinCount(int addNum)
    {
        freeCoinCount += addNum;
        if (freeCoinCount < 0)
        {
            freeCoinCount = 0;
        }
        PlayerPrefs.SetInt(FREE_COIN_COUNT, freeCoinCount);
    }
    #endregion

    #region 免费维修的次数
    /// <summary>
    /// Same clamp-and-store rule as the free coin count. A large negative value resets it to 0.
    /// </summary>
    public static void updateFreeRepairCount(int addNum)
    {
        freeRepairCount += addNum;
        if (freeRepairCount < 0)
        {
            freeRepairCount = 0;
        }
        PlayerPrefs.SetInt(FREE_REPAIR_COUNT, freeRepairCount);
    }
    #endregion

    #region new update
    /// <summary>
    /// Inverted storage: true writes 0 and false writes 1. A missing entry therefore reads as a new
    /// update in init.
    /// </summary>
    public static void updateNewUpdatedVersion(bool newUpdate)
    {
        isNewUpdatedVersion = newUpdate;

        if (newUpdate)
        {
            PlayerPrefs.SetInt(VERSION_CODE, 0);
        }
        else
        {
            PlayerPrefs.SetInt(VERSION_CODE, 1);
        }
    }

    /// <summary>
    /// Rating state defaults to false (0) until stored.
    /// </summary>
    public static void updatePlayerRated(bool rated)
    {
        PlayerPrefs.SetInt(PLAYER_RATED, boolToInt(rated));
    }

    public static bool getPlayerRated()
    {
        return intToBool(PlayerPrefs.GetInt(PLAYER_RATED, 0));
    }
    #endregion

    #region extra data
    /// <summary>
    /// Handles both server results and the timeout fallback. Empty strings are ignored and the
    /// subscription stays active, so a later non-empty result can still be accepted.
    /// </summary>
    static void initExtraDataServerResult(string serverData)
    {
        if(extraDataGetted)
        {
            return;
        }
        Debug.Log("ExtraData == null ? "+(serverData == null));
        if(serverData.Length>0)
        {
            // Marks the data as received and unsubscribes before parsing, so later events never
            // reach this handler.
            extraDataGetted = true;
            RiseSdkListener.OnReceiveServerExtra -= initExtraDataServerResult;  

            JSONObject jo = new JSONObject(serverData);
            // The payload must be JSON with a numeric "version" field. Its value is truncated to
            // an int for the comparison below.
            int version = (int)jo["version"].n;
            Debug.Log("new version: " + version + ", old version: " + getExtraDataVersion());
            // The local cache is replaced only by a strictly higher version. For example, stored
            // version 3 keeps its data when 3 or 2 arrives, and takes the new data when 4 arrives.
            if (version > getExtraDataVersion())
            {
                extraData = serverData;
                updateExtraDataVersion(version);
                PlayerPrefs.SetString(GAME_EXTRA_DATA, serverData);
            }
            // The callback receives the incoming string even when its version was not newer and
            // the cache was kept. It fires once and is then cleared.
            if (getExtraDataCallBack != null)
            {
                getExtraDataCallBack(serverData);
                getExtraDataCallBack = null;
            }
        }
    }

    /// <summary>
    /// Answers at once from the cache when data was already accepted. Otherwise it stores the
    /// callback and waits for the server event or the timeout below.
    /// </summary>
    public static void initExtraData(Action<string> callBack)
    {
        if(extraDataGetted)
        {
            if(callBack!=null)
            {
                callBack(extraData);
            }
            return;
        }

        getExtraDataCallBack = callBack;

        // After 8f, if no server data has arrived, the cached JSON is used, or the SDK's own extra
        // data when the cache is empty. If that is empty too, nothing is accepted and the callback
        // keeps waiting.
        DelayInvoke.delayDo(() => {
            if(!extraDataGetted)
            {
                Debug.Log("get extra data time out, use local data");
                // The cached JSON has the stored version, so it passes without rewriting the cache
                // and goes straight to the callback.
                initExtraDataServerResult(string.IsNullOrEmpty(extraData) ? RiseSdk.Instance.GetExtraData() : extraData);
            }
        }, 8f);
    }

    public static int getExtraDataVersion()
    {
        // -1 when no extra data has been cached, so the first server version of 0 or more is
        // always accepted.
        return PlayerPrefs.GetInt(GAME_EXTRA_DATA_VERSION, -1);
    }

    public static void updateExtraDataVersion(int version)
    {
        PlayerPrefs.SetInt(GAME_EXTRA_DATA_VERSION, version);
    }





    #region LocalDB.GetCaRRepairValue
    /// <summary>
    /// Reports -1 when no repair value has been stored for the car name, checked before the read.
    /// </summary>
    public static float getcurCarrepairvalue(string carname)
    {
        if (!PlayerPrefs.HasKey(Car_CUR_NAME_REPAIR_VALUE+carname))
        {
            return -1;
        }
        return PlayerPrefs.GetFloat(Car_CUR_NAME_REPAIR_VALUE + carname, -1);
    }

    #endregion
    public static void updatecurCarrepairvalue(string carname, float value)
    {
        PlayerPrefs.SetFloat(Car_CUR_NAME_REPAIR_VALUE + carname, value);
    }


    /// <summary>
    /// Sets the bit for levelIdx in a single int bitmask. Index 0 is 1, and index 2 is 4, so stored
    /// 1 becomes 5 after index 2. Indexes 0 to 30 give distinct positive bits.
    /// </summary>
    public static void updateCurLevelState(int levelIdx)
    {
        if (levelIdx < 0)
        { 
            return;
        }
        int newCurLevelState = 0;
        if (PlayerPrefs.HasKey(GAME_AB_UP_LEVEL_STATE))
        {
            if (getCurLevelstate(levelIdx))
            {
                return;
            }
            else
            {
                // The bit is known to be clear here, so adding 1 << levelIdx sets it without
                // disturbing other bits.
                newCurLevelState = (PlayerPrefs.GetInt(GAME_AB_UP_LEVEL_STATE) + (1 << (levelIdx)));
            }
            PlayerPrefs.SetInt(GAME_AB_UP_LEVEL_STATE, newCurLevelState);
        }
        else
        {
            // With no entry yet, the mask starts with only this level's bit.
            newCurLevelState = 1 << (levelIdx);
            PlayerPrefs.SetInt(GAME_AB_UP_LEVEL_STATE, newCurLevelState);
        }
        
        
    }
    /// <summary>
    /// Tests one bit of the mask. A negative index, a missing entry or a clear bit gives false.
    /// </summary>
    public static bool getCurLevelstate(int levelIdx)
    {
        if (levelIdx < 0)
        {            
            return false;
        }        
        int curcheckstate = (1 << (levelIdx));
        if(PlayerPrefs.HasKey(GAME_AB_UP_LEVEL_STATE))
        {
            if (((PlayerPrefs.GetInt(GAME_AB_UP_LEVEL_STATE)) & (curcheckstate))==0)
            {              
                return false;             
            }
            else
            {
                return true;
            }
           
        }
        else
        {           
            return false;
        }       
    }
    /// <summary>
    /// Checks for the level's bundle file, which is named after the first match's scene. A missing
    /// file also clears the level's bit, so getCurLevelstate reports it as not downloaded.
    /// </summary>
    public static bool IsAbfileExit(int levelIdx)
    {
        string path = XGlobal.XReadOnly.SD_card_ABPath;
        string sceneName = XGameConfigs.instance.matchLevels[levelIdx].matches[0].scene;
        // The path is built by plain string concatenation, so SD_card_ABPath must already end with
        // a separator.
        string abpath = path + sceneName + "/AssetBundles/Android/Android";
     
        if(File.Exists(abpath))
        {
            return true;   
        }
        else
        {
            ResetsABlevel_State(levelIdx);
            return false;
        }
    }

    /// <summary>
    /// Clears one bit when it is set. For example, a stored 5 with index 2 gives 1.
    /// </summary>
    private static void ResetsABlevel_State(int levelIdx)
    {
        if (levelIdx < 0)
        {            
            return ;
        }
        if (!PlayerPrefs.HasKey(GAME_AB_UP_LEVEL_STATE))
        {         
            return ;
        }
        if (getCurLevelstate(levelIdx))
        {
            int curcheckstate = (1 << (levelIdx));
            int storedState = PlayerPrefs.GetInt(GAME_AB_UP_LEVEL_STATE);
            // With the bit set and the mask non-negative, the stored value is at least the bit, so
            // subtracting it removes only that bit.
            if (storedState>= curcheckstate)
            {              
                curcheckstate = storedState - curcheckstate;                                    
                PlayerPrefs.SetInt(GAME_AB_UP_LEVEL_STATE, curcheckstate);
              
            }           
           
        }
    }



    /// <summary>
    /// Stores the level's version string without comparing it to the current one.
    /// </summary>
    public static void UpDateLevelVersion(int levelIdx,string levelVersion)
    {
        PlayerPrefs.SetString(GAME_AB_UP_LEVELVERSION_STATE + levelIdx, levelVersion);
    }

    /// <summary>
    /// "0" when no version has been stored for the level.
    /// </summary>
    public static string GetLevelVersion(int levelIdx)
    {
        if (PlayerPrefs.HasKey(GAME_AB_UP_LEVELVERSION_STATE + levelIdx))
        {
            return PlayerPrefs.GetString(GAME_AB_UP_LEVELVERSION_STATE + levelIdx);           
        }
        else
        {           
            return "0";
        }
    }


    public static bool IsAbfileNewVersionExit(int levelIdx, string version)
    {
        string path = XGlobal.XReadOnly.SD_card_ABPath;
        string sceneName = XGameConfigs.instance.matchLevels[levelIdx].matches[0].scene;
        // Versioned file name: the lowercase scene name, "race_scenes_" and the version. For scene
        // "City" and version "3", this gives "cityrace_scenes_3" in the scene's Android folder.
        string abpath = path + sceneName + "/AssetBundles/Android/" + sceneName.ToLower() + "race_scenes_" + version;
       
        if (File.Exists(abpath))
        {
            return true;
        }
        else
        {            
            return false;
        }
    }

    /// <summary>
    /// Per-car-name flag for the car's downloaded bundle. GetAB_car reads a missing entry as false.
    /// </summary>
    public static void UpDateAB_car(string carname, bool isDown)
    {
        PlayerPrefs.SetInt(GAME_AB_CAR_UPSTATE + carname, LocalDB.boolToInt(isDown));      
    }

    public static bool GetAB_car(string carname)
    {
        if(PlayerPrefs.HasKey(GAME_AB_CAR_UPSTATE + carname))
        {
            return intToBool(PlayerPrefs.GetInt(GAME_AB_CAR_UPSTATE + carname));
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 检测车辆的AB
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public static bool IsAbfileAB_carExist(int index)
    {
        string path = XGlobal.XReadOnly.SD_card_ABPath;
        string abpath = path + XGameConfigs.instance.cars[index].abpkgName;
        if (File.Exists(abpath))
        {
            return true;
        }
        else
        {
            // A missing bundle clears the car's download flag so GetAB_car stops reporting it.
            UpDateAB_car(XGameConfigs.instance.cars[index].name, false);
            return false;
        }
    }

    /// <summary>
    /// 检测车辆所在的app是否存在
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public static bool IsDownloadotherApp_abcar(int index)
    {
        // Asks RiseSdk whether the app named by the car's otherpkgName is installed.
        return RiseSdk.Instance.HasApp(XGameConfigs.instance.cars[index].otherpkgName);
    }

    /// <summary>
    /// Same file check as IsAbfileAB_carExist, but it leaves the car's download flag unchanged.
    /// </summary>
    public static bool IsOpenednotherApp_abcar(int index)
    {
        string path = XGlobal.XReadOnly.SD_card_ABPath;
       
        string abpath = path + XGameConfigs.instance.cars[index].abpkgName;

        if (File.Exists(abpath))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the index of the first car with exactly this name, or -1 when none matches.
    /// isCarUnlocked and getCarCurSTATE treat -1 as locked or unset.
    /// </summary>
    public static int XgameGetCarIdbyName(string carname)
    {
        for (int i = 0; i < XGameConfigs.instance.cars.Count; i++)
        {
            if (carname == XGameConfigs.instance.cars[i].name)
            {
                return i;
            }
        }
        return -1;
    }
    #endregion
}
