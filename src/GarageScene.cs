/*
 * Runs the garage menu scene. On Start it applies display and audio settings from LocalDB, builds
 * the paint swatches and restores saved car colours, then opens either the main menu (first launch
 * this run) or the garage car list. Three state machines drive the UI: State picks the top-level
 * screen, GarageState picks the panel over the garage car, and PopupState picks one modal dialog;
 * each setter runs a leave method on the old value, stores the new one, then runs an enter method.
 * updateCurCar spawns, slides and describes the shown car, and doBuy spends gold or diamonds and
 * runs a callback on success. Other screens and the payment callbacks reach this object through
 * handleMsg, because Awake registers it as a MsgFacade mediator and entering Loading removes it
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using XUtils;
using UnityStandardAssets.ImageEffects;

public class GarageScene : MonoBehaviour, MsgMediator
{
    /// <summary>
    /// Anti-aliasing choices for the antiLevel field and the static curAntiLevel, which keeps its
    /// value across loads of this scene.
    /// </summary>
    public enum AntiAliasingLevel
    {
        X0 = 0,
        X2 = 1,
        X4 = 2,
        X8 = 3
    }
    public static AntiAliasingLevel curAntiLevel = AntiAliasingLevel.X0;

    /// <summary>
    /// Top-level screens, one active at a time through SetState; OnBack walks AdToolPanel to
    /// SelectMatch to SelectLevel to Garage, and Garage's CarList to MainMenu.
    /// </summary>
    public enum State
    {
        Garage,
        SelectMatch,
        Loading,
        SelectLevel,
        MainMenu,
        AdToolPanel,
    }
    /// <summary>
    /// Panels shown over the car while State is Garage; every state except CarList returns to
    /// CarList on back, and enter/leave pairs in SetGarageState must stay symmetric.
    /// </summary>
    public enum GarageState
    {
        CarList,
        Painting,
        Upgrade,
        Maintain,
        CarSale,
    }

    /// <summary>
    /// Modal dialog layered over the current screen; at most one is open, and
    /// setPopupState(PopupState.None) closes whichever is showing.
    /// </summary>
    public enum PopupState
    {
        None,
        Mission,
        Shop,
        DriverInfo,
        LoginReward,
        FreeCoin,
        BuyCarTip,
        CDKey,
        ABTopDownloadsDlg
    }

    /// <summary>
    /// Scene objects and dialog components wired in the inspector; the enter and leave methods
    /// below call show and hide on them by state.
    /// </summary>
    [Header("Root")]
    public AntiAliasingLevel antiLevel = AntiAliasingLevel.X0;
    public GameObject sceneRoot;
    public Transform carRoot;
    public GameObject uiGarage;
    public UISelectMatch uiSelectMatch;
    public UISelectLevel uiSelectLevel;
    public GameObject uiLoadingCanvas;
    public UIMainMenu uiMainMenu;
    public DriverInfo driverInfo;
    public MaintainTimerDlg maintainTimerDlg;
    public MissionDlg missionDlg;
    public ShopDlg shopDlg;
    public LoginRewardDlg loginRewardDlg;
    public FreeCoinDlg freeCoinDlg;
    public SettingDlg setting;
    public RankDlg rankDlg;
    public ChangeNameDlg changeNameDlg;
    public MaintainDlg maintainDlg;
    public NoticeDlg noticeDlg;
    public CDKeyDlg cdKeyDlg;
    public ActiveSaleDlg activeSaleDlg;
    public CarSaleDlg carSaleDlg;
    public ABTopDownloadsDlg abTopDownloadsDlg;

    /// <summary>
    /// Garage overlay widgets; the four UIProgressBar bars get their MaxValue once in init and a
    /// new Value from updateCarProperty on every car change.
    /// </summary>
    [Header("Operate UI")]
    public GameObject uiOperateMenu;
    public GameObject uiOperateColor;
    public GameObject uiCarColors;
    public GameObject uiOperateUpgrade;
    public GameObject uiCarArgument;
    public GameObject uiCarTitle;
    public Text uiCarIndex;
    public UIProgressBar uiTopSpd;
    public UIProgressBar uiAcc;
    public UIProgressBar uiNosSpd;
    public UIProgressBar uiHandle;
    public Image carRange;
    public Text goldNum;
    public Text diamondNum;
    public Text totalStar;
    public GameObject carUnlockEffect;
    public GameObject waitMask;
    /// <summary>
    /// Camera carrying the Blur component that BgBlurOrReset switches on and off.
    /// </summary>
    public Camera Maincam;
    /// <summary>
    /// Background overlay shown 0.1s after a blur starts and hidden when the blur is reset.
    /// </summary>
    public GameObject BlurBG;
    /// <summary>
    /// Root of the pre-race panel; children are found by the paths "Panel/ADbox",
    /// "Panel/ADbox/Text" and "Panel/Guide " (the last one with a trailing space), so scene names
    /// must match exactly.
    /// </summary>
    public Transform adToolPanel;
    /// <summary>
    /// Set true by the ADbox click one second after the tap and cleared by leaveState when the
    /// panel closes, so only the first tap on the box acts.
    /// </summary>
    private bool adStarting = false;
    public string bgMusicName = "BGM-Garage";

    /// <summary>
    /// -1 until updateCurCar first runs; enterGarageState treats a negative value as first entry
    /// and picks the car from openFromSubCar or LocalDB instead.
    /// </summary>
    int curCarIdx = -1;
    /// <summary>
    /// Swatch index last tapped in the painting panel; -1 means none, which makes onPaintColor and
    /// onGetFreeColor do nothing.
    /// </summary>
    int curColorIdx = -1;
    /// <summary>
    /// Static, so the player-state analytics in enterState go out once per app run rather than
    /// every time this scene reloads.
    /// </summary>
    static bool playerStateSent = false;

    /// <summary>
    /// Awake runs before Start, so the SDK and LocalDB are ready before init reads saved values,
    /// and registering here lets handleMsg receive messages sent during other objects' Start.
    /// </summary>
    void Awake()
    {
        RiseSdk.Instance.Init();
        LocalDB.init();
        MsgFacade.registorMediator(this);
    }
    /// <summary>
    /// Model instance now shown under carRoot; lastCarTrans holds the previous one while it slides
    /// out and is destroyed when the slide ends or the next switch begins.
    /// </summary>
    Transform currentCarTrans;
    CarInGarage currentCar;
    State curState = State.Garage;
    GarageState curGarageState = GarageState.CarList;

    Transform lastCarTrans;
    /// <summary>
    /// True while the two 0.5s slide tweens run; non-forced updateCurCar calls return early, so
    /// rapid left/right taps are ignored until the slide completes.
    /// </summary>
    bool carTweening = false;
    PopupState curPopupState = PopupState.None;

    /// <summary>
    /// One swatch per XGlobal.carColors entry in the same order, so a swatch index is also a colour
    /// index for LocalDB.
    /// </summary>
    Transform[] colorItems;
    GameObject buyCarTip;
    Transform topUiPanel;
    /// <summary>
    /// True only on the first load this run: init then shows the main menu and clears it, so later
    /// loads open the garage directly and Start resizes the screen.
    /// </summary>
    public static bool firstStart = true;

    /// <summary>
    /// Settings are applied before init so UI built there sees them; the payment handler is removed
    /// before being added so reloading the scene never leaves it subscribed twice.
    /// </summary>
    void Start()
    {
        Application.runInBackground = false;

        if (!firstStart)
        {
            // Later loads run at 90% of the stored screen size, floored; for example 1920×1080
            // becomes 1728×972.
            Screen.SetResolution((int)Mathf.Floor(XGlobal.screenW * 0.9f), (int)Mathf.Floor(XGlobal.screenH * 0.9f), true);
        }
        // Every load of this scene fixes 30 fps, anti-aliasing off and time scale 1, and keeps the
        // device awake while the menu is open.
        Application.targetFrameRate = 30;
        QualitySettings.antiAliasing = 0;
        Time.timeScale = 1f;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Car 0 is marked unlocked on every start, so the player always owns at least one car.
        LocalDB.updateCarUnlocked(0, true);

        init();

        RiseSdkListener.OnPaymentEvent -= onPaymentResult;
        RiseSdkListener.OnPaymentEvent += onPaymentResult;

        RiseSdk.Instance.CloseBanner();
    }

    /// <summary>
    /// Static so a billing callback can reach it without an instance; it only forwards the id
    /// through MsgFacade, and paySuccess does the crediting when handleMsg receives it.
    /// </summary>
    public static void onPaymentSuccess(int billingId, string data)
    {
        MsgFacade.sendMsg(MsgFacade.MsgType.PaySuccess, billingId);
    }

    public static void onPaymentFailed(int billingId, string data)
    {
        MsgFacade.sendMsg(MsgFacade.MsgType.PayFailed, billingId);
    }

    /// <summary>
    /// Only a result of 1 counts as success; 0, negative or any other value is reported as
    /// PayFailed with the same billing id.
    /// </summary>
    public static void onPaymentResult(int result, int billingId)
    {
        Debug.Log("onPaymentResult: " + result + ", billingId: " + billingId);

        if (result == 1)
        {
            MsgFacade.sendMsg(MsgFacade.MsgType.PaySuccess, billingId);
        }
        else
        {
            MsgFacade.sendMsg(MsgFacade.MsgType.PayFailed, billingId);
        }
    }

    /// <summary>
    /// The received name replaces the stored one only when the call succeeded and the player still
    /// has DEFAULT_PLAYER_NAME, so a name the player chose is never overwritten.
    /// </summary>
    public static void getNameAction(bool state, string nameData)
    {
        if (state && LocalDB.getDriverName().Equals(XGlobal.XReadOnly.DEFAULT_PLAYER_NAME))
        {
            LocalDB.updateDriverName(nameData);
        } 
    }

    /// <summary>
    /// Order matters: saved colours are copied into the CarData list before SetState, because
    /// entering CarList calls updateCurCar, which paints the car body from carData.color.
    /// </summary>
    void init()
    {
        // Mute flags and volumes are restored before playMusic, so a player who turned music off
        // hears nothing when the scene opens.
        AudioPlayer.instance.updateMusicState(LocalDB.musicOn);
        AudioPlayer.instance.updateSoundState(LocalDB.soundOn);
        AudioPlayer.instance.setMusicVolume(LocalDB.musicVolume);
        AudioPlayer.instance.setSoundVolume(LocalDB.soundVolume);
        AudioPlayer.instance.playMusic(bgMusicName);

        // 初始化颜色列表
        Transform obj = null;
        // Swatches are laid out 80 units apart starting at x = 40: index 0 at 40, index 3 at 280.
        colorItems = new Transform[XGlobal.instance.carColors.Length];
        for (int i = 0, len = XGlobal.instance.carColors.Length; i < len; i++)
        {
            obj = Tools.instantiateUI(XGamePrefabs.instance.uiPaintListItem, uiCarColors.transform, new Vector3(i * 80 + 40, 0, 0)).transform;
            obj.GetComponent<Image>().color = XGlobal.instance.carColors[i];
            colorItems[i] = obj;

            UIButton button = obj.GetComponent<UIButton>();
            // The swatch index is stored on the button and read back by OnColorSelected, which is
            // how a tap maps to a colour.
            button.bindData.intValue = i;
            button.onClick += OnColorSelected;
        }

        // 初始化车辆颜色
        List<XUser.CarData> carDatas = XUser.instance.getCarDataList();
        int lastColorIdx = 0;
        // Walks the saved car list from the end; a saved colour index outside 0..colorCount-1,
        // such as -1 for a car never painted, leaves the car's current colour in place.
        int start = carDatas.Count - 1;
        int colorCount = XGlobal.instance.carColors.Length;
        for (int i = start; i >= 0; i--)
        {
            lastColorIdx = LocalDB.getCarCurSTATE(i, LocalDB.UpStateCar.COLOR);
            if (lastColorIdx >= 0 && lastColorIdx < colorCount)
            {
                carDatas[i].color = XGlobal.instance.carColors[lastColorIdx];
            }
        }

        // 初始化车辆参数条最大值
        uiTopSpd.MaxValue = XGameConfigs.instance.maxTopSpeed;
        // Acceleration is displayed in seconds, so the bar plots KMH2Acc divided by the time and a
        // shorter time gives a longer bar; with maxAcc 2 and KMH2Acc 100 the maximum is 50, and a
        // car at 4 s fills half of it.
        uiAcc.MaxValue = 1 / XGameConfigs.instance.maxAcc * XGlobal.XReadOnly.KMH2Acc;
        uiNosSpd.MaxValue = XGameConfigs.instance.maxNosSpeed;
        uiHandle.MaxValue = XGameConfigs.instance.maxHandle;
        updateNums();

        uiLoadingCanvas.SetActive(false);

        totalStar.text = "" + LocalDB.totalStar;

        // First launch shows the main menu; the flag is cleared here so the next load of this
        // scene goes to the garage.
        if (firstStart)
        {
            firstStart = false;
            SetState(State.MainMenu);
        }
        else
        {
            // If the scene loads again with the guide flag still set, the selection resets to car
            // 0 and the flag is cleared, so the Loading state then loads the match scene instead
            // of GUIDE_SCENE.
            if (LocalDB.hasForceGuide)
            {
                LocalDB.updateCurCarIdx(0);
                LocalDB.updateForceGuide(false);
            }

            // Both calls are forced because curState and curGarageState already start at Garage
            // and CarList; without force the enter methods would be skipped and no car or garage
            // UI would be built.
            SetState(State.Garage, true);
            SetGarageState(GarageState.CarList, true);

            long firstStartTime = LocalDB.getFirstStartTime();
            // Ticks count 100-nanosecond units, so dividing the difference from the local epoch by
            // 10,000,000 gives seconds, and dividing by 86400 gives whole days; 604800 seconds
            // since first start gives dayCount 7.
            long nowTime = (DateTime.Now.Ticks - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0)).Ticks) / 10000000;
            long dayCount = (nowTime - firstStartTime) / 86400;
            // The last entry of loginRewardDlg.rewardSet names a car; if it is still locked once
            // seven or more days have passed since first start, it is unlocked here without the
            // reward dialog.
            if ((!LocalDB.isCarUnlocked(LocalDB.XgameGetCarIdbyName(loginRewardDlg.rewardSet[loginRewardDlg.rewardSet.Length - 1].carName))) && dayCount >= 7)
            {
                LocalDB.updateCarUnlocked(LocalDB.XgameGetCarIdbyName(loginRewardDlg.rewardSet[loginRewardDlg.rewardSet.Length - 1].carName), true);
            }

        }

        // Looked up by path under TOP and hidden; the BuyCarTip popup state shows and hides this
        // object directly rather than through a dialog component.
        buyCarTip = transform.Find("TOP/BuyCarTip").gameObject;
        buyCarTip.gameObject.SetActive(false);

        // Kept so the CarSale state can hide the top bar and restore it on leave.
        topUiPanel = transform.Find("TOP");
    }

    /// <summary>
    /// Not forced, so it is ignored mid-slide; stepping left from index 0 passes -1, which
    /// updateCurCar wraps to the last car.
    /// </summary>
    public void OnLeft()
    {
        updateCurCar(curCarIdx - 1, false, true, true);
    }
    /// <summary>
    /// Stepping right from the last car passes cars.Count, which updateCurCar wraps to index 0.
    /// </summary>
    public void OnRight()
    {
        updateCurCar(curCarIdx + 1, false, false, true);
    }
    /// <summary>
    /// The raycaster is off for 0.35s after each blur starts (see BgBlurOrReset), so back presses
    /// during that window are dropped; after that, tips, then an open popup, then the state chain
    /// each consume one press.
    /// </summary>
    public void OnBack()
    {
        if (!GetComponent<GraphicRaycaster>().enabled)
        {
            return;
        }

        if (TipManager.instance.onBack())
        {
            return;
        }

        if (curPopupState != PopupState.None)
        {
            setPopupState(PopupState.None);
            return;
        }

        switch (curState)
        {
            case State.Garage:
                // Hiding the rank dialog does not return, so unless the name dialog is open the
                // same press also steps the garage state back.
                if (rankDlg.isShow)
                {
                    rankDlg.hide();
                }
                if (changeNameDlg.isShow)
                {
                    changeNameDlg.hide();
                    return;
                }
                else
                {
                    switch (curGarageState)
                    {
                        case GarageState.Painting:
                        case GarageState.Upgrade:
                        case GarageState.Maintain:
                        case GarageState.CarSale:
                            SetGarageState(GarageState.CarList);
                            break;
                        case GarageState.CarList:
                            SetState(State.MainMenu);
                            break;
                    }
                }
                break;
            case State.SelectMatch:
                SetState(State.SelectLevel);
                break;
            case State.SelectLevel:
                SetState(State.Garage);
                break;
            case State.AdToolPanel:
                SetState(State.SelectMatch);
                break;
        }
    }
    public void OnOperateColor()
    {
        SetGarageState(GarageState.Painting);
    }
    public void OnOperateUpgrade()
    {
        SetGarageState(GarageState.Upgrade);
    }
    public void OnOperateMaintain()
    {
        SetGarageState(GarageState.Maintain);
    }

    /// <summary>
    /// Tapping a swatch only previews: the colour goes onto the shown car's material and nothing is
    /// saved until onPaintColor, which charges the same 2 diamonds this label shows for locked
    /// colours.
    /// </summary>
    void OnColorSelected(UIButton button)
    {
        int index = button.bindData.intValue;
        curColorIdx = index;

        Color color = XGlobal.instance.carColors[index];
        // Renderer.material returns this renderer's own material instance, so the preview tints
        // only the shown car.
        currentCar.bodyRenderer.material.color = color;

        uiOperateColor.transform.Find("ads").gameObject.SetActive(false);
        // Price reads 0 when this colour is already unlocked for the car or the VIP level paints
        // for free; otherwise 2 with the ad option shown as an alternative.
        if (LocalDB.isCarStateUnlocked(curCarIdx, index, LocalDB.UpStateCar.COLOR))
        {
            uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text = "0";
        }
        else if (LocalDB.vipLv >= 0 && XGlobal.instance.vipSet[LocalDB.vipLv].paintForFree)
        {
            uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text = "0";
        }
        else
        {
            uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text = "2";
            uiOperateColor.transform.Find("ads").gameObject.SetActive(true);
        }

        // enterGarageState disables the paint button on entry, so it becomes usable only after a
        // swatch has been picked.
        uiOperateColor.transform.Find("Btn-Painting").GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Only an unlocked car can move on; progress is saved before the ad, and the ad is shown one
    /// second after the level screen opens.
    /// </summary>
    public void OnNext()
    {
        if (LocalDB.isCarUnlocked(curCarIdx))
        {
            SetState(State.SelectLevel);
            LocalDB.save();

            DelayInvoke.delayDo(() =>
            {
                RiseSdk.Instance.ShowAd("custom");
            }, 1f);
        }
    }

    /// <summary>
    /// Picks the car for the current match, then either moves to the pre-race panel or sends the
    /// player to the garage to get a car. A fixed needCarIdx wins; a needCarRange prefers the
    /// current car when it is in range, unlocked and needs no maintenance, then the highest-index
    /// ready car of that range, then the highest-index car of that range even if locked.
    /// </summary>
    public void OnRaceNow()
    {
        XGameConfigs.Match match = XGameConfigs.instance.matchLevels[XGlobal.curBigLv].matches[XGlobal.curSubLv];

        // 从要求车辆里选车
        int idx = LocalDB.curCarIdx;
        if (match.needCarIdx >= 0)
        {
            idx = match.needCarIdx;
        }
        else if (match.needCarRange != XGameConfigs.CarRange.None)
        {
            List<XGameConfigs.Car> carCfgs = XGameConfigs.instance.cars;
            // 档次索引最大值
            int lastIdx = -1;
            // 档次索引最小值
            int firstIdx = carCfgs.Count;
            // 第一辆符合该级别的已解锁的车辆
            int readyCarIdx = -1;
            // The scan runs from the last car down and stops at the first ready car, so
            // readyCarIdx is the highest ready index; lastIdx is set on the first match, so it is
            // the highest index in the range. With range cars at 4, 5 and 8, car 8 locked and car
            // 5 ready, readyCarIdx is 5 and lastIdx is 8.
            for (int i = carCfgs.Count - 1; i >= 0; i--)
            {
                if (carCfgs[i].carRangeId == match.needCarRange)
                {
                    if (i > lastIdx)
                    {
                        lastIdx = i;
                    }
                    if (i < firstIdx)
                    {
                        firstIdx = i;
                    }

                    // Ready means unlocked, no maintenance timer running (start time ≤ 0) and a
                    // reduced-maintain count still below MAX_MAINTAIN_NUM.
                    if (LocalDB.isCarUnlocked(i) && LocalDB.getCarStartMaintainTime(i) <= 0 && LocalDB.getCarReducedMaintainNum(i) < XGlobal.XReadOnly.MAX_MAINTAIN_NUM)
                    {
                        readyCarIdx = i;
                        break;
                    }
                }
            }

            bool curCarNeedsMaintain = LocalDB.getCarReducedMaintainNum(LocalDB.curCarIdx) >= XGlobal.XReadOnly.MAX_MAINTAIN_NUM;
            bool curCarResting = LocalDB.getCarStartMaintainTime(LocalDB.curCarIdx) > 0;

            // 优先挑选现在上车
            if (XGameConfigs.instance.cars[LocalDB.curCarIdx].carRangeId == match.needCarRange && !curCarNeedsMaintain && !curCarResting)
            {
                idx = LocalDB.curCarIdx;
            }
            else if (readyCarIdx >= 0)
            {
                idx = readyCarIdx;
            }
            else
            {
                //提示购买车辆
                idx = lastIdx;
            }
        }

        // The same three readiness checks are applied to whichever car was chosen above, including
        // a fixed needCarIdx.
        bool needsMaintain = LocalDB.getCarReducedMaintainNum(idx) >= XGlobal.XReadOnly.MAX_MAINTAIN_NUM;
        bool isResting = LocalDB.getCarStartMaintainTime(idx) > 0;
        if (LocalDB.isCarUnlocked(idx) && !needsMaintain && !isResting)
        {
            LocalDB.updateCurCarIdx(idx);
        }
        else if (match.type == XGameConfigs.MatchType.TestDrive)
        {
            LocalDB.updateCurCarIdx(idx);
        }
        else
        {
            // A trial grant lets the chosen car race even when locked or worn; handleMsg calls
            // OnRaceNow again on GetFreeTrialCarSuccess while curFreeTrialCarIdx is set, and
            // startRacing resets it to -1 so the trial covers one race.
            if (XGlobal.curFreeTrialCarIdx >= 0 && 
                XGlobal.curFreeTrialCarIdx == idx)
            {
                LocalDB.updateCurCarIdx(XGlobal.curFreeTrialCarIdx);
            }
            else
            {
                SetState(State.Garage);
                // Cars already owned, or priced as Other, are just shown in the garage; others
                // also open the sale dialog.
                if (LocalDB.isCarUnlocked(idx) || XGameConfigs.instance.cars[idx].unlockPrice.priceType == XGameConfigs.PriceType.Other)
                {
                    updateCurCar(idx, true, false, false);
                }
                else
                {
                    // Order matters: the ShowCarSaleDlg message with SelectMatch shows car -1
                    // (wrapped to the last car) and enters CarSale, then the next two calls
                    // replace that car and the dialog content with the real idx.
                    MsgFacade.sendMsg(MsgFacade.MsgType.ShowCarSaleDlg, CarSaleDlg.CarSaleFrom.SelectMatch);
                    updateCurCar(idx, true, false, false);
                    carSaleDlg.updateContent(CarSaleDlg.CarSaleFrom.SelectMatch, idx);
                }
                return;
            }
        }

        // Racing does not start here; the pre-race panel is shown and startRacing is called from
        // it later.
        SetState(State.AdToolPanel);
    }

    /// <summary>
    /// Logs the level as "big_sub", ends any trial, stores the match config that the Loading state
    /// reads for its scene, then loads.
    /// </summary>
    public void startRacing()
    {
        RiseSdk.Instance.TrackEvent("StartLevel", "LevelId", "" + XGlobal.curBigLv + "_" + XGlobal.curSubLv);
        XGlobal.curFreeTrialCarIdx = -1;
        XGlobal.instance.curCfgMatch = XGameConfigs.instance.matchLevels[XGlobal.curBigLv].matches[XGlobal.curSubLv];
        SetState(State.Loading);
    }

    /* 车库控制 */
    public void onBuyCar()
    {
        // Only locked cars can be bought; a car priced as Other opens the login reward dialog
        // instead of charging, while gold and diamond prices go through doBuy.
        if (!LocalDB.isCarUnlocked(curCarIdx))
        {
            XGameConfigs.CarPrice cost = XGameConfigs.instance.cars[curCarIdx].unlockPrice;

            if (cost.priceType == XGameConfigs.PriceType.Money)
            {
                ;
            }
            else if (cost.priceType == XGameConfigs.PriceType.Other)
            {
                setPopupState(PopupState.LoginReward);
            }
            else
            {
                // carBuyOff scales the price as price × (1 + off), truncated to int: a 1000 price
                // with off -0.2 costs 800, and with no VIP level off stays 0.
                float off = 0;
                if (LocalDB.vipLv >= 0)
                {
                    off = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
                }
                // The forced refresh after unlocking swaps the lock and price widgets for the
                // car's menu and stores this car as the current one.
                doBuy(cost.priceType, (int)(cost.price * (1 + off)), () =>
                {
                    showCarEffect();
                    LocalDB.updateCarUnlocked(curCarIdx, true);
                    updateCurCar(curCarIdx, true, false, false);

                }, null);
            }
        }
    }

    public void onPaintColor()
    {
        // Nothing happens without a tapped swatch or when the tapped colour is already the saved
        // one.
        if (curColorIdx >= 0 && curColorIdx != LocalDB.getCarCurSTATE(curCarIdx, LocalDB.UpStateCar.COLOR))
        {
            // A colour not yet unlocked for this car is free with a paint-free VIP level and
            // otherwise costs 2 diamonds; with fewer than 2 the shop opens and the method returns
            // with the colour unsaved.
            if (!LocalDB.isCarStateUnlocked(curCarIdx, curColorIdx, LocalDB.UpStateCar.COLOR))
            {
                if (LocalDB.vipLv >= 0 && XGlobal.instance.vipSet[LocalDB.vipLv].paintForFree)
                {
                    LocalDB.updateCarStateUnlocked(curCarIdx, curColorIdx, true, LocalDB.UpStateCar.COLOR);
                }
                else
                {
                    if (LocalDB.diamond >= 2)
                    {
                        LocalDB.updateDiamond(-2);
                        LocalDB.updateCarStateUnlocked(curCarIdx, curColorIdx, true, LocalDB.UpStateCar.COLOR);
                        updateNums();
                    }
                    else
                    {
                        setPopupState(PopupState.Shop);
                        return;
                    }
                }
            }

            uiOperateColor.transform.Find("ads").gameObject.SetActive(false);

            colorItems[curColorIdx].Find("Icon-Lock").gameObject.SetActive(false);

            uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text = "0";

            // The colour is written both to the in-memory CarData, which updateCurCar reads when
            // the car is shown again, and to LocalDB, which init reads on the next scene load.
            XUser.CarData carData = XUser.instance.GetCarData(curCarIdx);
            carData.color = XGlobal.instance.carColors[curColorIdx];
            LocalDB.updateCarCurSTATE(curCarIdx, curColorIdx, LocalDB.UpStateCar.COLOR);

            XGlobal.instance.updateTask(XGameConfigs.MissionType.PaintCar);
            XGlobal.instance.updateAchieve(XGameConfigs.MissionType.PaintCar);
        }
    }

    public void onDriverInfo()
    {
        // Toggles the driver info popup; SetOtherInGarageUi leaves blur and garage layout alone
        // for this popup.
        if (curPopupState == PopupState.DriverInfo)
        {
            setPopupState(PopupState.None);
        }
        else
        {
            setPopupState(PopupState.DriverInfo);
        }
    }

    /// <summary>
    /// itemType 0, 1, 2 and 3 upgrade top speed, acceleration, nitro speed and handling. Each
    /// stat's stored level indexes upgradePrices, so with 5 entries levels 0 to 4 can be bought and
    /// level 5 is the cap; at the cap the method returns before charging.
    /// </summary>
    public void onUpgradeCar(int itemType)
    {
        float off = 0;
        if (LocalDB.vipLv >= 0)
        {
            off = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
        }

        int curLevel = 0;
        int lvLimit = XGameConfigs.instance.cars[curCarIdx].upgradePrices.Length;
        XGameConfigs.Price price = XGameConfigs.instance.cars[curCarIdx].upgradePrices[curLevel];

        int cost = 0;
        System.Action successAction = null;

        switch (itemType)
        {
            case 1:
                curLevel = LocalDB.getCarAccLevel(curCarIdx);
                if (curLevel >= lvLimit)
                {
                    return;
                }
                price = XGameConfigs.instance.cars[curCarIdx].upgradePrices[curLevel];
                cost = (int)(price.acc * (1 + off));
                // The closure captures curLevel, so the stored level becomes the level that was
                // priced plus one, and the labels, mission progress and flash update only after
                // payment succeeds.
                successAction = () =>
                {
                    showCarEffect();

                    LocalDB.updateCarAccLevel(curCarIdx, curLevel + 1);
                    updateUpgradeLabs();
                    XGlobal.instance.updateUpgradeCarMission();

                    resetUpgradeAnim(UpgradeType.Acc, true);
                };
                break;
            case 3:
                curLevel = LocalDB.getCarHandleLevel(curCarIdx);
                if (curLevel >= lvLimit)
                {
                    return;
                }
                price = XGameConfigs.instance.cars[curCarIdx].upgradePrices[curLevel];
                cost = (int)(price.handle * (1 + off));
                successAction = () =>
                {
                    showCarEffect();

                    LocalDB.updateCarHandleLevel(curCarIdx, curLevel + 1);
                    updateUpgradeLabs();
                    XGlobal.instance.updateUpgradeCarMission();

                    resetUpgradeAnim(UpgradeType.Handle, true);
                };
                break;
            case 2:
                curLevel = LocalDB.getCarNosSpeedLevel(curCarIdx);
                if (curLevel >= lvLimit)
                {
                    return;
                }
                price = XGameConfigs.instance.cars[curCarIdx].upgradePrices[curLevel];
                cost = (int)(price.nosSpeed * (1 + off));
                successAction = () =>
                {
                    showCarEffect();

                    LocalDB.updateCarNosSpeedLevel(curCarIdx, curLevel + 1);
                    updateUpgradeLabs();
                    XGlobal.instance.updateUpgradeCarMission();

                    resetUpgradeAnim(UpgradeType.NosSpeed, true);
                };
                break;
            case 0:
                curLevel = LocalDB.getCarTopSpeedLevel(curCarIdx);
                if (curLevel >= lvLimit)
                {
                    return;
                }
                price = XGameConfigs.instance.cars[curCarIdx].upgradePrices[curLevel];
                cost = (int)(price.topSpeed * (1 + off));
                successAction = () =>
                {
                    showCarEffect();

                    LocalDB.updateCarTopSpeedLevel(curCarIdx, curLevel + 1);
                    updateUpgradeLabs();
                    XGlobal.instance.updateUpgradeCarMission();

                    resetUpgradeAnim(UpgradeType.TopSpeed, true);
                };
                break;
        }

        // If doBuy cannot pay, it opens the shop and successAction never runs, so no level
        // changes.
        doBuy(price.priceType, cost, successAction, null);
    }

    /// <summary>
    /// Sets all four stats straight to the cap, upgradePrices.Length, the same limit onUpgradeCar
    /// and updateUpgradeLabs check, for the car's fullUpgradePrice times the VIP factor whatever
    /// the current levels are.
    /// </summary>
    public void onUpgradeFull()
    {
        float off = 0;
        if (LocalDB.vipLv >= 0)
        {
            off = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
        }

        int level = XGameConfigs.instance.cars[curCarIdx].upgradePrices.Length;
        XGameConfigs.CarPrice price = XGameConfigs.instance.cars[curCarIdx].fullUpgradePrice;

        doBuy(price.priceType, (int)(price.price * (1 + off)), () =>
        {
            LocalDB.updateCarAccLevel(curCarIdx, level);
            LocalDB.updateCarHandleLevel(curCarIdx, level);
            LocalDB.updateCarNosSpeedLevel(curCarIdx, level);
            LocalDB.updateCarTopSpeedLevel(curCarIdx, level);
            updateUpgradeLabs();
            showCarEffect();

            resetUpgradeAnim(UpgradeType.Acc, true);
            resetUpgradeAnim(UpgradeType.Handle, true);
            resetUpgradeAnim(UpgradeType.NosSpeed, true);
            resetUpgradeAnim(UpgradeType.TopSpeed, true);
        }, null);
    }

    public void onCommingSoon()
    {

    }

    public void onFreeGold()
    {
        setPopupState(PopupState.FreeCoin);
    }

    /* ads */
    public void onGetFreeColor()
    {
        // Requires a shown car and a tapped swatch; the grant comes back through handleMsg's
        // GetFreeColorSuccess case, which unlocks and applies the colour only while still in
        // Painting.
        if (curCarIdx >= 0 && curColorIdx >= 0)
        {
            XGlobal.getFreeColor(curCarIdx, curColorIdx);
        }
    }

    /* common */
    public void commonClick(GameObject btn)
    {
        // Dispatches on the clicked GameObject's name, so renaming a button in the scene silently
        // stops its case from matching.
        switch (btn.name)
        {
            case "BtnMission":
                // An ad is shown only when unclaimed mission rewards exist, the mission dialog is
                // not already open and the free-ad flag is off.
                if (XGlobal.missionRewardNoGettedCount > 0 && curPopupState != PopupState.Mission)
                {
                    if (!LocalDB.hasFreeAd)
                    {
                        RiseSdk.Instance.ShowAd("custom");
                    }
                }
                setPopupState(PopupState.Mission);
                break;
            case "BtnShop":
                setPopupState(PopupState.Shop);
                break;
            case "Btn-AD2":
                setPopupState(PopupState.LoginReward);
                break;
            case "vip":
                setPopupState(PopupState.Shop, ShopDlg.ShopTabState.Vip);
                break;
            case "GIFTS":
                setPopupState(PopupState.Shop, ShopDlg.ShopTabState.CarGift);
                break;
            case "GetNow":
                // Price of the current car after the VIP factor and then 80%: 1000 with no VIP
                // costs 800. enterPopupState's BuyCarTip case computes the same figure for
                // display, so the two must change together.
                float off = 0;
                if (LocalDB.vipLv >= 0)
                {
                    off = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
                }

                XGameConfigs.CarPrice price = XGameConfigs.instance.cars[LocalDB.curCarIdx].unlockPrice;
                int result = (int)(price.price * (1 + off));
                //休闲车8折优惠券
                result = (int)(result * 0.8f);
                // Unlock and price use LocalDB.curCarIdx while the refresh uses curCarIdx;
                // updateCurCar stores a shown unlocked car into LocalDB, and the success path
                // closes the popup.
                doBuy(price.priceType, result, () =>
                {
                    showCarEffect();
                    LocalDB.updateCarUnlocked(LocalDB.curCarIdx, true);
                    updateCurCar(curCarIdx, true, false, false);
                    setPopupState(PopupState.None);

                }, () =>
                {
                    // On failure doBuy has already swapped the tip for the shop, so this hook
                    // reopens the tip 0.1s after the shop closes, keeping the offer in front of
                    // the player.
                    shopDlg.setHideEvent(() =>
                    {
                        DelayInvoke.delayDo(() =>
                        {
                            setPopupState(PopupState.BuyCarTip);
                        }, 0.1f);
                    });
                });
                break;
            case "Later":
                setPopupState(PopupState.None);
                break;
            case "Btn-MoneyAdd":
            case "Btn-DiamondAdd":
                setPopupState(PopupState.Shop);
                break;
            case "Btn-CDKEY":
                setPopupState(PopupState.CDKey);
                break;
            case "Btn-AB_Top":
                setPopupState(PopupState.ABTopDownloadsDlg);
                DelayInvoke.delayDo(() =>
                {
                    RiseSdk.Instance.ShowAd("custom");
                }, 0.5f);
                break;
            case "ADbox":
                // Only the first tap acts: the box plays its open animation and the guide hides,
                // and one second later the run is marked with fullNitroStart and an ad is shown
                // except on the very first level (0, 0).
                if (adStarting){ }
                else
                {
                    adToolPanel.Find("Panel/ADbox").GetComponent<Animator>().SetInteger("BoxState", 1);
                    adToolPanel.Find("Panel/Guide ").gameObject.SetActive(false);
                    if (!adStarting)
                        StartCoroutine(DelayInvoke.start(() =>
                        {
                            adStarting = true;
                            XGlobal.fullNitroStart = true;
                            if (XGlobal.curBigLv > 0 || XGlobal.curSubLv > 0)
                            {
                                RiseSdk.Instance.ShowAd("custom");
                            }
                        }, 1f));
                }
                break;
        }
    }

    /* 状态设置 */
    void SetState(State st, bool force = false)
    {
        // Re-entering the current state is skipped unless forced; forcing reruns leave and enter
        // on the same state, which rebuilds its UI. leaveState receives the target so it can tell
        // a race load apart.
        if (curState == st && !force)
        {
            return;
        }
        leaveState(st);
        curState = st;
        enterState();
    }

    /// <summary>
    /// Each case only shows what leaveState hid; Garage also unblurs, checks missions and schedules
    /// the notice, login reward, rating tip and analytics.
    /// </summary>
    void enterState()
    {
        switch (curState)
        {
            case State.Garage:
                {
                    BgBlurOrReset(false);
                    uiGarage.SetActive(true);
                    sceneRoot.SetActive(true);
                    // Mission progress is checked on every garage entry so badges match after a
                    // race or purchase.
                    XGlobal.instance.checkMissionProgress();

                    if (XGlobal.hasNotice)
                    {
                        MsgFacade.sendMsg(MsgFacade.MsgType.ShowNoticeDlg);
                    }

                    if (LocalDB.hasLoginReward)
                    {
                        // The login reward opens after 0.2s; if the player still has the default
                        // name, closing it shows the name dialog 0.2s later.
                        StartCoroutine(DelayInvoke.start(() =>
                        {
                            setPopupState(PopupState.LoginReward);

                            if (LocalDB.getDriverName().Equals(XGlobal.XReadOnly.DEFAULT_PLAYER_NAME))
                            {
                                loginRewardDlg.setHideEvent(() =>
                                {

                                    DelayInvoke.delayDo(() =>
                                    {
                                        changeNameDlg.show();
                                    }, 0.2f);
                                });
                            }
                        }, 0.2f));
                    }
                    else
                    {
                        // The happy flag is consumed on use, so the rating tip appears at most
                        // once per flag and never after the player has rated.
                        if (XGlobal.isPlayerHappy)
                        {
                            XGlobal.isPlayerHappy = false;
                            if (!LocalDB.getPlayerRated())
                            {
                                TipManager.showTip(TipManager.TipMode.RatePush);
                            }
                        }

                        if (!playerStateSent)
                        {
                            playerStateSent = true;
                            // Runs once per app run after 5 seconds; gold is reported in thousands
                            // and diamonds in tens by integer truncation, so 12345 gold is sent as
                            // 12.
                            DelayInvoke.delayDo(() =>
                            {
                                XGlobal.instance.checkMissionProgress();

                                RiseSdk.Instance.TrackEvent("PlayerState", "Gold/1000", "" + (int)(LocalDB.gold / 1000));
                                RiseSdk.Instance.TrackEvent("PlayerState", "Diamond/10", "" + (int)(LocalDB.diamond / 10));
                                RiseSdk.Instance.TrackEvent("PlayerState", "VipLevel", LocalDB.vipLv.ToString());
                                RiseSdk.Instance.TrackEvent("PlayerState", "TotalCar", 
                                                LocalDB.getMissionProgress(XGameConfigs.MissionType.TotalCar, MissionDlg.ContentType.Achieve, XGlobal.instance.getAchieveMissionTypeIdx(XGameConfigs.MissionType.TotalCar)).ToString());
                                RiseSdk.Instance.TrackEvent("PlayerState", "TotalStar",
                                                LocalDB.getMissionProgress(XGameConfigs.MissionType.TotalStar, MissionDlg.ContentType.Achieve, XGlobal.instance.getAchieveMissionTypeIdx(XGameConfigs.MissionType.TotalStar)).ToString());
                                RiseSdk.Instance.TrackEvent("PlayerState", "TotalMatch",
                                                LocalDB.getMissionProgress(XGameConfigs.MissionType.TotalMatch, MissionDlg.ContentType.Achieve, XGlobal.instance.getAchieveMissionTypeIdx(XGameConfigs.MissionType.TotalMatch)).ToString());
                                RiseSdk.Instance.TrackEvent("PlayerState", "CompleteAchieve",
                                                XGlobal.curCompleteAchieveCount.ToString());
                            }, 5);
                        }
                    }
                }
                break;
            case State.SelectMatch:
                {
                    BgBlurOrReset(true);
                    uiSelectMatch.show();
                }
                break;
            case State.Loading:
                // Progress is saved, the mediator unregistered and listeners removed before this
                // object is deactivated, so no messages reach a disabled scene during loading.
                LocalDB.save();
                MsgFacade.removeMediator(this);
                uiMainMenu.removeMsgListener();
                uiLoadingCanvas.SetActive(true);
                // Deactivating this GameObject stops coroutines started on this component,
                // including pending DelayInvoke.start callbacks such as the blur reset.
                this.gameObject.SetActive(false);
                // A pending guide flag loads GUIDE_SCENE instead of the match scene, whatever
                // match was chosen.
                if (LocalDB.hasForceGuide)
                {
                    UILoading.LoadGameLevel(XGlobal.XReadOnly.GUIDE_SCENE);
                }
                else
                {
                    UILoading.LoadGameLevel(XGlobal.instance.curCfgMatch.scene);
                }
                break;
            case State.MainMenu:
                uiMainMenu.show();
                break;
            case State.SelectLevel:
                BgBlurOrReset(true);
                uiSelectLevel.show();
                break;
            case State.AdToolPanel:
                // The box animator is reset to its closed state on every entry; the guide shows
                // only on level (0, 0) and the box text only on other levels, matching the ADbox
                // click, which shows no ad on the first level.
                adToolPanel.Find("Panel/ADbox").GetComponent<Animator>().SetInteger("BoxState", 0);
                adToolPanel.gameObject.SetActive(true);
                adToolPanel.Find("Panel/Guide ").gameObject.SetActive(XGlobal.curBigLv ==0 && XGlobal.curSubLv ==0);
                adToolPanel.Find("Panel/ADbox/Text").gameObject.SetActive(XGlobal.curBigLv > 0 || XGlobal.curSubLv > 0);
                break;
        }
    }
    void leaveState(State nextState)
    {
        switch (curState)
        {
            // Garage hides both its UI and the 3D scene root, so the car model is not rendered
            // behind other screens.
            case State.Garage:
                uiGarage.SetActive(false);
                sceneRoot.SetActive(false);
                break;
            case State.SelectMatch:
                uiSelectMatch.hide();
                break;
            case State.MainMenu:
                uiMainMenu.hide();
                break;
            case State.SelectLevel:
                uiSelectLevel.hide(null);
                break;
            case State.AdToolPanel:
                // adStarting always resets so the box can be opened again next time;
                // fullNitroStart is cleared unless the panel closes into Loading, so the bonus
                // carries only into a race that actually starts.
                adStarting = false;
                if (nextState != State.Loading)
                    XGlobal.fullNitroStart = false;
                adToolPanel.gameObject.SetActive(false);
                break;
        }
    }

    void SetGarageState(GarageState st, bool force = false)
    {
        // Same as SetState: repeats are skipped unless forced, and the previous state is passed to
        // enterGarageState so it can pick transitions.
        if (curGarageState == st && !force)
        {
            return;
        }
        leaveGarageState();
        GarageState oldState = curGarageState;
        curGarageState = st;
        enterGarageState(oldState);
    }
    void leaveGarageState()
    {
        // Upgrade and CarSale undo their camera move, free the drag rotation and show the drag
        // region that their enter cases disabled; CarSale also brings back the top bar.
        switch (curGarageState)
        {
            case GarageState.CarList:
                uiOperateMenu.SetActive(false);
                uiCarArgument.SetActive(false);
                break;
            case GarageState.Painting:
                uiOperateColor.SetActive(false);
                break;
            case GarageState.Upgrade:
                uiOperateUpgrade.SetActive(false);
                uiCarArgument.SetActive(false);
                Camera.main.GetComponent<Animator>().Play("CameraUpgradeUp");
                carRoot.GetComponent<DragRotate>().manualRot = false;
                carRoot.GetComponent<DragRotate>().dragRegion.gameObject.SetActive(true);
                break;
            case GarageState.Maintain:
                maintainDlg.hide();
                break;
            case GarageState.CarSale:
                carSaleDlg.hide();
                uiCarArgument.SetActive(false);

                topUiPanel.gameObject.SetActive(true);
                Camera.main.GetComponent<Animator>().Play("CameraUpgradeUp");
                carRoot.GetComponent<DragRotate>().manualRot = false;
                carRoot.GetComponent<DragRotate>().dragRegion.gameObject.SetActive(true);
                break;
        }
    }
    void enterGarageState(GarageState from)
    {
        switch (curGarageState)
        {
            case GarageState.CarList:
                uiOperateMenu.SetActive(true);
                uiCarArgument.SetActive(true);
                // Coming back from Upgrade or CarSale plays CarArgMoveDown to undo the
                // CarArgMoveUp their entry played.
                if (from == GarageState.Upgrade || from == GarageState.CarSale)
                {
                    uiCarArgument.GetComponent<Animator>().Play("CarArgMoveDown");
                }

                // A negative curCarIdx means first entry: openFromSubCar is used once and then
                // cleared, and a missing or unknown name falls back to the car saved in LocalDB.
                int idx = curCarIdx;
                if (idx < 0)
                {
                    if (!string.IsNullOrEmpty(XGlobal.openFromSubCar))
                    {
                        idx = XGlobal.instance.getCarIdxWithName(XGlobal.openFromSubCar);
                        XGlobal.openFromSubCar = string.Empty;
                    }
                    if (idx < 0)
                    {
                        idx = LocalDB.curCarIdx;
                    }
                }
                
                // Forced so the same index still rebuilds the model, title and widgets.
                updateCurCar(idx, true, false, false);

                XGlobal.instance.checkMissionProgress();

                break;
            case GarageState.Painting:
                // A lock icon shows only when the VIP level does not paint for free and the colour
                // is not unlocked for this car.
                bool vipPaintFree = LocalDB.vipLv >= 0 && XGlobal.instance.vipSet[LocalDB.vipLv].paintForFree;
                for (int i = 0, len = colorItems.Length; i < len; i++)
                {
                    colorItems[i].Find("Icon-Lock").gameObject.SetActive((!vipPaintFree) && (!LocalDB.isCarStateUnlocked(curCarIdx, i, LocalDB.UpStateCar.COLOR)));
                }

                // Reset to price 0, button disabled and ad hidden until OnColorSelected picks a
                // swatch.
                uiOperateColor.transform.Find("Icon/Price").GetComponent<Text>().text = "0";
                uiOperateColor.transform.Find("Btn-Painting").GetComponent<Button>().interactable = false;
                uiOperateColor.transform.Find("ads").gameObject.SetActive(false);
                uiOperateColor.SetActive(true);

                maintainTimerDlg.hide();
                break;
            case GarageState.Upgrade:
                uiOperateUpgrade.SetActive(true);
                uiCarArgument.SetActive(true);
                uiCarArgument.GetComponent<Animator>().Play("CarArgMoveUp");
                Camera.main.GetComponent<Animator>().Play("CameraUpgradeDown");
                // The car turns to 145 degrees and the drag region is hidden so the player cannot
                // rotate it; leaveGarageState restores both.
                carRoot.GetComponent<DragRotate>().RotateToEulerAngle(145);
                carRoot.GetComponent<DragRotate>().dragRegion.gameObject.SetActive(false);

                updateUpgradeLabs();

                maintainTimerDlg.hide();

                // false hides any flash left from an earlier purchase without starting a new one.
                resetUpgradeAnim(UpgradeType.Acc, false);
                resetUpgradeAnim(UpgradeType.Handle, false);
                resetUpgradeAnim(UpgradeType.NosSpeed, false);
                resetUpgradeAnim(UpgradeType.TopSpeed, false);
                break;
            case GarageState.Maintain:
                maintainDlg.show();
                maintainTimerDlg.hide();
                break;
            case GarageState.CarSale:
                carSaleDlg.show();
                // The top bar is hidden while the sale dialog is open and shown again by
                // leaveGarageState.
                topUiPanel.gameObject.SetActive(false);

                uiCarArgument.SetActive(true);
                uiCarArgument.GetComponent<Animator>().Play("CarArgMoveUp");

                maintainTimerDlg.hide();

                Camera.main.GetComponent<Animator>().Play("CameraUpgradeDown");
                carRoot.GetComponent<DragRotate>().RotateToEulerAngle(145);
                carRoot.GetComponent<DragRotate>().dragRegion.gameObject.SetActive(false);
                break;
        }
    }

    void setPopupState(PopupState popupSt, ShopDlg.ShopTabState shopState = ShopDlg.ShopTabState.Diamond)
    {
        // Requesting the open popup does nothing, so a second tap on the same button cannot close
        // and reopen it.
        if (curPopupState == popupSt)
        {
            return;
        }

        // Runs before leavePopupState while curPopupState still holds the old popup, because its
        // rules compare old and new values.
        SetOtherInGarageUi(popupSt);

        leavePopupState();
        curPopupState = popupSt;
        // shopState is used only when the new popup is Shop; by default the shop opens on the
        // diamond tab.
        enterPopupState(shopState);
    }
    void leavePopupState()
    {
        switch (curPopupState)
        {
            case PopupState.DriverInfo:
                driverInfo.hide();
                break;
            case PopupState.Mission:
                missionDlg.hide();
                break;
            case PopupState.None:
                break;
            case PopupState.Shop:
                shopDlg.hide();
                break;
            case PopupState.LoginReward:
                loginRewardDlg.hide();
                break;
            case PopupState.FreeCoin:
                freeCoinDlg.hide();
                break;
            case PopupState.BuyCarTip:
                buyCarTip.SetActive(false);
                break;
            case PopupState.CDKey:
                cdKeyDlg.hide();
                break;
            case PopupState.ABTopDownloadsDlg:
                abTopDownloadsDlg.hide();
                break;
        }
    }
    void enterPopupState(ShopDlg.ShopTabState shopState)
    {
        switch (curPopupState)
        {
            case PopupState.DriverInfo:
                driverInfo.show();
                break;
            case PopupState.Mission:
                missionDlg.show();
                break;
            case PopupState.None:
                break;
            case PopupState.Shop:
                shopDlg.show();
                shopDlg.setShopTab(shopState);
                break;
            case PopupState.LoginReward:
                loginRewardDlg.show();
                break;
            case PopupState.FreeCoin:
                freeCoinDlg.show();
                break;
            case PopupState.BuyCarTip:
                // Only gold and diamond prices show an icon; a car priced as Other shows neither,
                // while the price text is filled in either case.
                buyCarTip.SetActive(true);

                float off = 0;
                if (LocalDB.vipLv >= 0)
                {
                    off = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
                }
                XGameConfigs.CarPrice price = XGameConfigs.instance.cars[LocalDB.curCarIdx].unlockPrice;
                int result = (int)(price.price * (1 + off));
                //休闲车8折优惠券
                result = (int)(result * 0.8f);

                buyCarTip.transform.Find("Diamond").gameObject.SetActive(price.priceType == XGameConfigs.PriceType.Diamond);
                buyCarTip.transform.Find("Gold").gameObject.SetActive(price.priceType == XGameConfigs.PriceType.Gold);
                buyCarTip.transform.Find("Price").GetComponent<Text>().text = "" + result;
                break;
            case PopupState.CDKey:
                cdKeyDlg.show();
                break;
            case PopupState.ABTopDownloadsDlg:
                abTopDownloadsDlg.show();
                break;
        }
    }

    /// <summary>
    /// Fills the four stat bars and labels from CarData; a negative performance asks for the score
    /// to be computed from the base value plus per-level bonuses for the current car.
    /// </summary>
    void updateCarProperty(XUser.CarData data, float performance = -1f)
    {
        uiTopSpd.Value = data.TopSpeed;
        uiTopSpd.transform.Find("Text-Num").GetComponent<Text>().text = data.TopSpeed.ToString() + "km/h";

        // The bar uses the same reciprocal as its MaxValue in init, while the label shows the raw
        // seconds.
        uiAcc.Value = 1 / data.Acc * XGlobal.XReadOnly.KMH2Acc;
        uiAcc.transform.Find("Text-Num").GetComponent<Text>().text = data.Acc.ToString() + "s";

        uiNosSpd.Value = data.NosSpeed;
        uiNosSpd.transform.Find("Text-Num").GetComponent<Text>().text = data.NosSpeed.ToString() + "km/h";

        uiHandle.Value = data.Handle;
        uiHandle.transform.Find("Text-Num").GetComponent<Text>().text = data.Handle.ToString() + "Ss";

        if (performance < 0)
        {
            // The score reads curCarIdx, so callers set curCarIdx before calling; updateCurCar
            // does so. Weights: topSpeedPerLevel per top-speed level, (3 − accPerLevel) per
            // acceleration level, 3 × nosSpeedPerLevel and 6 × handlePerLevel. Base 50,
            // topSpeedPerLevel 2 and top-speed level 3 gives 56, shown as "56.0".
            performance = XGlobal.instance.getCarBasePerformance(curCarIdx);
            performance += XGameConfigs.instance.topSpeedPerLevel * LocalDB.getCarTopSpeedLevel(curCarIdx);
            performance += (3 - XGameConfigs.instance.accPerLevel) * LocalDB.getCarAccLevel(curCarIdx);
            performance += 3 * XGameConfigs.instance.nosSpeedPerLevel * LocalDB.getCarNosSpeedLevel(curCarIdx);
            performance += 6 * XGameConfigs.instance.handlePerLevel * LocalDB.getCarHandleLevel(curCarIdx);
        }

        uiCarArgument.transform.Find("BG-CarValue/Lab-Value").GetComponent<Text>().text = String.Format("{0:f1}", performance);
    }

    void ShowCarTitle(XGameConfigs.Car cfg)
    {
        // Switching off and on re-runs the title's enable logic each time the car changes.
        uiCarTitle.gameObject.SetActive(false);
        uiCarTitle.gameObject.SetActive(true);
        uiCarTitle.transform.Find("Name").GetComponent<Text>().text = cfg.name;
        carRange.sprite = cfg.carRange;
    }

    /// <summary>
    /// Shows car idx under carRoot. Unless forced, it returns when idx is already shown or a slide
    /// is running. Out-of-range indices wrap, a new model is always spawned, and then one of two
    /// branches runs: a normal or downloaded AB car, or an AB car not yet downloaded, which gets a
    /// hidden model and a preview image.
    /// </summary>
    public void updateCurCar(int idx, bool force, bool leftBtn, bool tweenMove)
    {
        if ((!force) && (idx == curCarIdx || carTweening))
        {
            return;
        }

        // Wrapping: -1 becomes the last index and cars.Count becomes 0, which is what OnLeft,
        // OnRight and the SelectMatch sale path rely on.
        if (idx < 0)
        {
            idx = XGameConfigs.instance.cars.Count - 1;
        }
        else if (idx > XGameConfigs.instance.cars.Count - 1)
        {
            idx = 0;
        }

        XGameConfigs.Car cfg = XGameConfigs.instance.cars[idx];
        Transform newCarTrans = Tools.Instantiate(cfg.standard, carRoot, Vector3.zero).transform;
        // The ground projector stays off during the slide and is enabled when the new car's tween
        // completes; finalPos is taken before any offset so the tween knows where to stop.
        newCarTrans.GetComponentInChildren<Projector>().enabled = false;
        Vector3 finalPos = newCarTrans.position;

        //AB
        bool abDownloaded = LocalDB.GetAB_car(XGameConfigs.instance.cars[idx].name);//存储刷新是否下载过
        bool car_IsabCar = XGameConfigs.instance.cars[idx].IsabCar;//判断当前车辆是否是AB包车
        if ((!car_IsabCar) || abDownloaded)//不是AB包车 or AB包车并且下载过
        {
            uiCarTitle.transform.parent.Find("AB_CarLocked").gameObject.SetActive(false);

            // Dragging is restarted for viewable cars; the not-downloaded branch passes true
            // instead.
            carRoot.GetComponent<DragRotate>().SetStopOrStartmmediate(false);
            carTweening = false;
            if (currentCarTrans != null)
            {
                // Any older car still sliding out is destroyed first, so at most two models exist
                // under carRoot.
                if (lastCarTrans != null)
                {
                    DestroyImmediate(lastCarTrans.gameObject);
                }
                lastCarTrans = currentCarTrans;
                // A forced refresh of the same index removes the old model at once with no slide
                // and checks whether a free AB car should be unlocked.
                if (curCarIdx == idx)
                {
                    if (lastCarTrans != null)
                    {
                        DestroyImmediate(lastCarTrans.gameObject);
                    }
                    unlockABCar(idx);
                }
                else if (tweenMove)
                {
                    carTweening = true;
                    Vector3 lastPos = lastCarTrans.position;
                    Vector3 nowPos = newCarTrans.position;
                    // The left button moves the old car 15 units right while the new car starts 15
                    // units left and slides to finalPos over 0.5s; the right button mirrors this.
                    if (leftBtn)
                    {
                        lastPos.x += 15;
                        nowPos.x -= 15;
                    }
                    else
                    {
                        lastPos.x -= 15;
                        nowPos.x += 15;
                    }
                    newCarTrans.position = nowPos;

                    // Both completion handlers clear carTweening and call unlockABCar; the old
                    // car's handler also destroys it. unlockABCar returns early for an owned car,
                    // so the second call does nothing.
                    Go.to(lastCarTrans, 0.5f, new GoTweenConfig()
                    .position(lastPos, false)).
                    setOnCompleteHandler((c) =>
                    {
                        carTweening = false;
                        if (lastCarTrans != null)
                        {
                            DestroyImmediate(lastCarTrans.gameObject);
                        }
                        unlockABCar(idx);
                    });
                    Go.to(newCarTrans, 0.5f, new GoTweenConfig()
                        .position(finalPos, false)).
                        setOnCompleteHandler((c) =>
                        {
                            carTweening = false;
                            newCarTrans.GetComponentInChildren<Projector>().enabled = true;
                            unlockABCar(idx);
                        });
                }
                else
                {
                    // Without a slide, the previous model is destroyed at once.
                    if (lastCarTrans != null)
                    {
                        DestroyImmediate(lastCarTrans.gameObject);
                    }
                }

            }

            currentCarTrans = newCarTrans;
            curCarIdx = idx;
            currentCar = currentCarTrans.GetComponent<CarInGarage>();
            ShowCarTitle(cfg);
            // Shows a 1-based position, e.g. idx 2 of 20 cars reads "3/20".
            uiCarIndex.text = "" + (idx + 1) + "/" + XGameConfigs.instance.cars.Count;

            XUser.CarData carData = XUser.instance.GetCarData(idx);
            currentCar.bodyRenderer.material.color = carData.color;

            bool unlocked = LocalDB.isCarUnlocked(idx);
            uiOperateMenu.transform.Find("MenuList").gameObject.SetActive(unlocked);
            uiOperateMenu.transform.Find("CarLocked").gameObject.SetActive(!unlocked);
            uiOperateMenu.transform.Find("Others/Icon-Lock").gameObject.SetActive(!unlocked);
            updateCarProperty(carData);

            // An unlocked car becomes the saved current car, and its configured default colour is
            // marked unlocked again so the player can always repaint it back.
            if (unlocked)
            {
                LocalDB.updateCurCarIdx(idx);
                int defaultColorIdx = getColorIdx(cfg.color);
                if (!LocalDB.isCarStateUnlocked(idx, defaultColorIdx, LocalDB.UpStateCar.COLOR))
                {
                    LocalDB.updateCarStateUnlocked(idx, defaultColorIdx, true, LocalDB.UpStateCar.COLOR);   // 恢复默认颜色的解锁状态
                }
            }
            else
            {
                // A locked car shows its unlock price with the VIP factor, with a gold or diamond
                // icon; a car priced as Other hides the price text.
                float off = 0;
                if (LocalDB.vipLv >= 0)
                {
                    off = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
                }
                XGameConfigs.CarPrice price = XGameConfigs.instance.cars[idx].unlockPrice;
                uiOperateMenu.transform.Find("CarLocked/Icon-Gold").gameObject.SetActive(price.priceType == XGameConfigs.PriceType.Gold);
                uiOperateMenu.transform.Find("CarLocked/Icon-Diamond").gameObject.SetActive(price.priceType == XGameConfigs.PriceType.Diamond);
                uiOperateMenu.transform.Find("CarLocked/Text").gameObject.SetActive(!(price.priceType == XGameConfigs.PriceType.Other));
                uiOperateMenu.transform.Find("CarLocked/Text").GetComponent<Text>().text = "" + (int)(price.price * (1 + off));
            }

            // While a maintenance timer runs, the race button and the needs-maintenance warning
            // are both hidden; otherwise reaching MAX_MAINTAIN_NUM swaps the race button for the
            // warning.
            if (LocalDB.getCarStartMaintainTime(idx) > 0)
            {
                maintainTimerDlg.show();
                uiOperateMenu.transform.Find("Btn-Next").gameObject.SetActive(false);
                uiOperateMenu.transform.Find("NeedsMaintain").gameObject.SetActive(false);
            }
            else
            {
                maintainTimerDlg.hide();
                bool needsMaintain = LocalDB.getCarReducedMaintainNum(idx) >= XGlobal.XReadOnly.MAX_MAINTAIN_NUM;
                uiOperateMenu.transform.Find("Btn-Next").gameObject.SetActive(!needsMaintain);
                uiOperateMenu.transform.Find("NeedsMaintain").gameObject.SetActive(needsMaintain);
            }

            // Maintenance gets a "New" badge from 50 reduced-maintain points on, and upgrade gets
            // one while any stat is below its cap.
            uiOperateMenu.transform.Find("MenuList/Btn-Maintain/New").gameObject.SetActive(LocalDB.getCarReducedMaintainNum(idx) >= 50);
            uiOperateMenu.transform.Find("MenuList/Btn-Upgrade/New").gameObject.SetActive(!XGlobal.instance.isCarUpgradeFull(idx));
        }
        else//AB包车
        {

            // Preview image requested at 128×128; a null texture falls back to the bundled ABcar
            // texture with a dark translucent tint.
            AsyncImageDownload.Instance.downloadImage(XGameConfigs.instance.cars[idx].CarModelmg, (string filePath, Texture texture) =>
            {
                if (texture != null)
                {
                    uiCarTitle.transform.parent.Find("AB_CarLocked/showUnload_ab_car").GetComponent<RawImage>().color = Color.white;
                    uiCarTitle.transform.parent.Find("AB_CarLocked/showUnload_ab_car").GetComponent<RawImage>().texture = texture;
                }
                else
                {
                    uiCarTitle.transform.parent.Find("AB_CarLocked/showUnload_ab_car").GetComponent<RawImage>().color = new Color(0f, 0f, 0f, 200f / 255f);
                    uiCarTitle.transform.parent.Find("AB_CarLocked/showUnload_ab_car").GetComponent<RawImage>().texture = Resources.Load<Texture>("RaceFieldTextures/ABcar");
                }
            }, 128, 128);

            // The model is spawned but hidden, and it still becomes currentCarTrans below, so the
            // next switch slides or destroys it like any other car.
            if (newCarTrans.gameObject != null)
            {
                /* 未下载过，初始化加载车子，并把他隐藏 */
                newCarTrans.gameObject.SetActive(false);
            }

            // Car menus, race button and price widgets are hidden, leaving the AB overlay and its
            // button as the only action.
            uiCarTitle.transform.parent.Find("AB_CarLocked").gameObject.SetActive(true);
            uiCarTitle.transform.parent.Find("AB_CarLocked/CarLocked/Btn-Buy").gameObject.SetActive(false);
            uiOperateMenu.transform.Find("MenuList").gameObject.SetActive(false);
            uiOperateMenu.transform.Find("Btn-Next").gameObject.SetActive(false);
            uiOperateMenu.transform.Find("CarLocked").gameObject.SetActive(false);
            uiOperateMenu.transform.Find("Others/Icon-Lock").gameObject.SetActive(false);

            // Dragging is stopped for a car that cannot be shown.
            carRoot.GetComponent<DragRotate>().SetStopOrStartmmediate(true);
            carTweening = false;
            if (currentCarTrans != null)
            {
                if (lastCarTrans != null)
                {
                    DestroyImmediate(lastCarTrans.gameObject);
                }
                lastCarTrans = currentCarTrans;
                if (curCarIdx == idx)
                {
                    if (lastCarTrans != null)
                    {
                        DestroyImmediate(lastCarTrans.gameObject);
                    }
                }
                else if (tweenMove)
                {
                    carTweening = true;
                    Vector3 lastPos = lastCarTrans.position;
                    Vector3 nowPos = newCarTrans.position;
                    if (leftBtn)
                    {
                        lastPos.x += 15;
                        nowPos.x -= 15;
                    }
                    else
                    {
                        lastPos.x -= 15;
                        nowPos.x += 15;
                    }
                    newCarTrans.position = nowPos;

                    Go.to(lastCarTrans, 0.5f, new GoTweenConfig()
                    .position(lastPos, false)).
                    setOnCompleteHandler((c) =>
                    {
                        carTweening = false;
                        if (lastCarTrans != null)
                        {
                            DestroyImmediate(lastCarTrans.gameObject);
                        }
                    });
                    Go.to(newCarTrans, 0.5f, new GoTweenConfig()
                        .position(finalPos, false)).
                        setOnCompleteHandler((c) =>
                        {
                            carTweening = false;
                        });
                }
                else
                {
                    if (lastCarTrans != null)
                    {
                        DestroyImmediate(lastCarTrans.gameObject);
                    }
                }
            }
            currentCarTrans = newCarTrans;
            curCarIdx = idx;

            uiCarTitle.transform.parent.Find("AB_CarLocked/CarLocked/Btn-Buy").gameObject.SetActive(true);
            // The button reads OPEN when LocalDB marks the car's app as downloaded and DOWNLOAD
            // otherwise; StartLoadAB uses the same flags to choose its action.
            if (LocalDB.IsDownloadotherApp_abcar(curCarIdx) == true)
            {
                uiCarTitle.transform.parent.Find("AB_CarLocked/CarLocked/Btn-Buy/Text").GetComponent<Text>().text = "OPEN";
            }
            else
            {
                uiCarTitle.transform.parent.Find("AB_CarLocked/CarLocked/Btn-Buy/Text").GetComponent<Text>().text = "DOWNLOAD";
            }

            currentCar = currentCarTrans.GetComponent<CarInGarage>();
            ShowCarTitle(cfg);
            uiCarIndex.text = "" + (idx + 1) + "/" + XGameConfigs.instance.cars.Count;

            /* 相关车辆参数显示 */
            XUser.CarData carData = XUser.instance.GetCarData(idx);
            // Only stats and title are refreshed for this car; colour, lock and maintenance
            // widgets are not touched.
            updateCarProperty(carData);
        }
    }

    /// <summary>
    /// Returns the first palette index whose r, g and b each differ from color by less than 0.02
    /// (alpha ignored), or -1; (0.5, 0.1, 0.1) matches a palette entry of (0.51, 0.09, 0.1).
    /// </summary>
    int getColorIdx(UnityEngine.Color color)
    {
        int idx = -1;
        for (int i = 0, len = XGlobal.instance.carColors.Length; i < len; i++)
        {
            UnityEngine.Color c = XGlobal.instance.carColors[i];
            if (Mathf.Abs(color.r - c.r) < 0.02f &&
               Mathf.Abs(color.g - c.g) < 0.02f &&
               Mathf.Abs(color.b - c.b) < 0.02f)
            {
                idx = i;
                break;
            }
        }
        return idx;
    }

    /// <summary>
    /// Copies the LocalDB balances into the top bar; doBuy and the UpdateNums message call it after
    /// every spend or credit.
    /// </summary>
    public void updateNums()
    {
        goldNum.text = "" + LocalDB.gold;
        diamondNum.text = "" + LocalDB.diamond;
    }

    /// <summary>
    /// Message entry point for MsgFacade; body and action carry each message's payload, and each
    /// case casts body to the type its sender passes.
    /// </summary>
    public void handleMsg(MsgFacade.MsgType msgId, object body, System.Action action)
    {
        switch (msgId)
        {
            case MsgFacade.MsgType.ShowMainMenu:
                SetState(State.MainMenu);
                break;
            case MsgFacade.MsgType.ShowSelectLevel:
                SetState(State.SelectLevel);
                break;
            case MsgFacade.MsgType.ShowSelectMatch:
                SetState(State.SelectMatch);
                break;
            case MsgFacade.MsgType.ShowGarage:
                // A non-null body forces the garage to rebuild even when it is already showing;
                // the car list is always forced.
                SetState(State.Garage, body == null ? false : true);
                SetGarageState(GarageState.CarList, true);
                break;
            case MsgFacade.MsgType.ShowMaintainTimerDlg:
                maintainTimerDlg.show(action);
                break;
            case MsgFacade.MsgType.HideMaintainTimerDlg:
                maintainTimerDlg.hide();
                break;
            case MsgFacade.MsgType.UpdateNums:
                updateNums();
                break;
            case MsgFacade.MsgType.UpdateCurCar:
                updateCurCar(curCarIdx, true, false, false);
                break;
            case MsgFacade.MsgType.PaySuccess:
                // body carries the billing id passed from onPaymentResult.
                paySuccess((int)body);
                break;
            case MsgFacade.MsgType.PayFailed:
                payFailed((int)body);
                break;
            case MsgFacade.MsgType.ShowLoginRewardDlg:
                setPopupState(PopupState.LoginReward);
                break;
            case MsgFacade.MsgType.HideLoginRewardDlg:
                setPopupState(PopupState.None);
                break;
            case MsgFacade.MsgType.ShowShopDlg:
                // The shop cannot sit on top of the sale view, so CarSale is closed first; a
                // non-null body is an int tab index for the shop.
                if (curGarageState == GarageState.CarSale)
                {
                    SetGarageState(GarageState.CarList);
                }
                if (body == null)
                {
                    setPopupState(PopupState.Shop);
                }
                else
                {
                    setPopupState(PopupState.Shop, (ShopDlg.ShopTabState)(int)body);
                }
                break;
            case MsgFacade.MsgType.ShowFreeCoinDlg:
                setPopupState(PopupState.FreeCoin);
                break;
            case MsgFacade.MsgType.HideFreeCoinDlg:
                setPopupState(PopupState.None);
                break;
            case MsgFacade.MsgType.ShowBuyCarTip:
                setPopupState(PopupState.BuyCarTip);
                break;
            case MsgFacade.MsgType.ShowGuideScene:
                // The guide match becomes the current config; only a positive needCarIdx changes
                // the current car, then Loading picks the scene.
                XGlobal.instance.curCfgMatch = XGlobal.instance.guideMatch;

                int specialCarIdx = XGlobal.instance.guideMatch.needCarIdx;
                if (specialCarIdx > 0)
                    LocalDB.updateCurCarIdx(specialCarIdx);
                SetState(State.Loading);
                break;
            case MsgFacade.MsgType.ShowSettingDlg:
                setting.show();
                break;
            case MsgFacade.MsgType.ShowRankDlg:
                break;
            case MsgFacade.MsgType.HideRankDlg:
                rankDlg.hide();
                break;
            case MsgFacade.MsgType.ShowChangeNameDlg:
                changeNameDlg.show();
                break;
            case MsgFacade.MsgType.GetFreeRepairSuccess:
                maintainTimerDlg.repairComplete((int)body);
                maintainDlg.repairComplete((int)body);
                break;
            case MsgFacade.MsgType.ShowNoticeDlg:
                noticeDlg.show();
                noticeDlg.setNoticeData((string)body);
                break;
            case MsgFacade.MsgType.UpdateNewMissionRewardTip:
                // The mission badge is found by its full scene path and shows while unclaimed
                // rewards remain.
                transform.Find("Garage/OperateCarList/Others/BtnMission/New").gameObject.SetActive(XGlobal.missionRewardNoGettedCount > 0);
                break;
            case MsgFacade.MsgType.HideCDKeyDlg:
                setPopupState(PopupState.None);
                break;
            case MsgFacade.MsgType.MissionDlgScrollToReward:
                missionDlg.scrollToRewardItem();
                break;
            case MsgFacade.MsgType.ShowActiveSaleDlg:
                activeSaleDlg.show(action);
                break;
            case MsgFacade.MsgType.ShowCarSaleDlg:
                int idx = 0;
                // LastLevel shows the current big level's saleCarIdx, TestDrive the current
                // match's needCarIdx, and SelectMatch passes -1, which updateCurCar wraps to the
                // last car until OnRaceNow replaces it.
                switch ((CarSaleDlg.CarSaleFrom)(int)body)
                {
                    case CarSaleDlg.CarSaleFrom.LastLevel:
                        idx = XGameConfigs.instance.matchLevels[XGlobal.curBigLv].saleCarIdx;
                        break;
                    case CarSaleDlg.CarSaleFrom.SelectMatch:
                        idx = -1;
                        break;
                    case CarSaleDlg.CarSaleFrom.TestDrive:
                        idx = XGlobal.instance.curCfgMatch.needCarIdx;
                        break;
                }
                updateCurCar(idx, true, false, false);
                SetGarageState(GarageState.CarSale);
                carSaleDlg.updateContent((CarSaleDlg.CarSaleFrom)(int)body, idx);
                break;
            case MsgFacade.MsgType.GetFreeMoneySuccess:
                freeCoinDlg.getFreeMoneySuccess();
                break;
            case MsgFacade.MsgType.OnBack:
                OnBack();
                break;
            case MsgFacade.MsgType.GetFreeColorSuccess:
                // The freed colour is unlocked for the car and colour recorded in XGlobal, then
                // applied through onPaintColor, which finds it unlocked and charges nothing;
                // outside Painting the grant is ignored.
                if (curGarageState == GarageState.Painting)
                {
                    LocalDB.updateCarStateUnlocked(XGlobal.curFreeColorCarIdx, XGlobal.curFreeColorIdx, true, LocalDB.UpStateCar.COLOR);
                    onPaintColor();
                }
                break;
            case MsgFacade.MsgType.GetFreeTrialCarSuccess:
                // Re-runs the car choice with the trial index set so OnRaceNow accepts the trial
                // car, then drops the reward listeners.
                if (XGlobal.curFreeTrialCarIdx >= 0)
                {
                    OnRaceNow();
                    XGlobal.removeAllRewardListener();
                }
                break;
            case MsgFacade.MsgType.LoadABcarSuccess:
                // A finished download refreshes the shown car only while the garage is visible.
                if (curState == State.Garage)
                {
                    updateCurCar(curCarIdx, true, false, false);
                }
                break;
            case MsgFacade.MsgType.ShowAdToolPanel:
                SetState(State.AdToolPanel);
                break;
        }
    }


    /// <summary>
    /// Gold and diamond prices are checked against the LocalDB balance, deducted as an int and the
    /// top bar refreshed; a short balance opens the shop. Any other price type never succeeds, so
    /// only buyFailed runs.
    /// </summary>
    void doBuy(XGameConfigs.PriceType priceType, float price, System.Action buySuccess, System.Action buyFailed)
    {
        bool dobuy = false;
        if (priceType == XGameConfigs.PriceType.Gold)
        {
            if (LocalDB.gold >= price)
            {
                dobuy = true;
                LocalDB.updateGold((int)-price);
                updateNums();
            }
            else
            {
                setPopupState(PopupState.Shop);
            }
        }
        else if (priceType == XGameConfigs.PriceType.Diamond)
        {
            if (LocalDB.diamond >= price)
            {
                dobuy = true;
                LocalDB.updateDiamond((int)-price);
                updateNums();
            }
            else
            {
                setPopupState(PopupState.Shop);
            }
        }
        if (dobuy)
        {
            if (buySuccess != null)
            {
                buySuccess();
            }
        }
        else
        {
            if (buyFailed != null)
            {
                buyFailed();
            }
        }
    }

    /// <summary>
    /// Refreshes the four upgrade buttons for curCarIdx. Each shows level + 1, and at the cap shows
    /// "Max" with its price icons hidden; otherwise it shows the next price with the VIP factor and
    /// the before and after values. The score uses the same weights as updateCarProperty and is
    /// passed on so it is not computed twice.
    /// </summary>
    void updateUpgradeLabs()
    {
        float off = 0;
        if (LocalDB.vipLv >= 0)
        {
            off = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
        }

        Transform trans = uiOperateUpgrade.transform;

        int level = LocalDB.getCarTopSpeedLevel(curCarIdx);
        int levelLimit = XGameConfigs.instance.cars[curCarIdx].upgradePrices.Length;
        // The cap is the length of upgradePrices, shared by all four stats; isFullLevel stays true
        // only if every stat has reached it.
        bool isMaxLevel = level >= levelLimit;
        bool isFullLevel = true;
        float originSpeed = 0;
        float afterSpeed = 0;

        float performance = XGlobal.instance.getCarBasePerformance(curCarIdx);
        performance += XGameConfigs.instance.topSpeedPerLevel * level;

        // Child paths include "Lab- After" with a space; they must match the scene objects
        // exactly.
        trans.Find("UpgradeList/Btn-TopSpeed/Lab-Level").GetComponent<Text>().text = "" + (level + 1);
        XGameConfigs.PriceType type = XGameConfigs.PriceType.Gold;
        if (isMaxLevel)
        {
            trans.Find("UpgradeList/Btn-TopSpeed/Lab- After").GetComponent<Text>().text = "Max";
        }
        else
        {
            isFullLevel = false;
            type = XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].priceType;
            if (type == XGameConfigs.PriceType.Gold)
            {
                trans.Find("UpgradeList/Btn-TopSpeed/Icon-Gold/Lab-Price").GetComponent<Text>().text =
                    "" + (int)(XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].topSpeed * (1 + off));
            }
            else if (type == XGameConfigs.PriceType.Diamond)
            {
                trans.Find("UpgradeList/Btn-TopSpeed/Icon-Diamond/Lab-Price").GetComponent<Text>().text =
                    "" + (int)(XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].topSpeed * (1 + off));
            }

            // Before and after values add perLevel per level to the base stat: top speed 200 with
            // 5 per level at level 2 shows 210, then 215, under the label "3".
            originSpeed = XGameConfigs.instance.cars[curCarIdx].topSpeed + (level * XGameConfigs.instance.topSpeedPerLevel);
            trans.Find("UpgradeList/Btn-TopSpeed/Icon-Gold").gameObject.SetActive(type == XGameConfigs.PriceType.Gold);
            trans.Find("UpgradeList/Btn-TopSpeed/Icon-Diamond").gameObject.SetActive(type == XGameConfigs.PriceType.Diamond);

            afterSpeed = XGameConfigs.instance.cars[curCarIdx].topSpeed + ((level + 1) * XGameConfigs.instance.topSpeedPerLevel);
            trans.Find("UpgradeList/Btn-TopSpeed/Max/Lab-Before").GetComponent<Text>().text = "" + originSpeed;
            trans.Find("UpgradeList/Btn-TopSpeed/Lab- After").GetComponent<Text>().text = "" + afterSpeed;
        }

        if (isMaxLevel)
        {
            trans.Find("UpgradeList/Btn-TopSpeed/Icon-Gold").gameObject.SetActive(false);
            trans.Find("UpgradeList/Btn-TopSpeed/Icon-Diamond").gameObject.SetActive(false);
        }
        trans.Find("UpgradeList/Btn-TopSpeed/Max").gameObject.SetActive(!isMaxLevel);

        level = LocalDB.getCarAccLevel(curCarIdx);
        performance += (3 - XGameConfigs.instance.accPerLevel) * level;
        trans.Find("UpgradeList/Btn-Acc/Lab-Level").GetComponent<Text>().text = "" + (level + 1);
        isMaxLevel = level >= levelLimit;
        if (isMaxLevel)
        {
            trans.Find("UpgradeList/Btn-Acc/Lab- After").GetComponent<Text>().text = "Max";
        }
        else
        {
            isFullLevel = false;
            type = XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].priceType;
            if (type == XGameConfigs.PriceType.Gold)
            {
                trans.Find("UpgradeList/Btn-Acc/Icon-Gold/Lab-Price").GetComponent<Text>().text =
                    "" + (int)(XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].acc * (1 + off));
            }
            else if (type == XGameConfigs.PriceType.Diamond)
            {
                trans.Find("UpgradeList/Btn-Acc/Icon-Diamond/Lab-Price").GetComponent<Text>().text =
                    "" + (int)(XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].acc * (1 + off));
            }

            trans.Find("UpgradeList/Btn-Acc/Icon-Gold").gameObject.SetActive(type == XGameConfigs.PriceType.Gold);
            trans.Find("UpgradeList/Btn-Acc/Icon-Diamond").gameObject.SetActive(type == XGameConfigs.PriceType.Diamond);

            originSpeed = XGameConfigs.instance.cars[curCarIdx].acc + (level * XGameConfigs.instance.accPerLevel);
            afterSpeed = XGameConfigs.instance.cars[curCarIdx].acc + ((level + 1) * XGameConfigs.instance.accPerLevel);
            trans.Find("UpgradeList/Btn-Acc/Max/Lab-Before").GetComponent<Text>().text = "" + originSpeed;
            trans.Find("UpgradeList/Btn-Acc/Lab- After").GetComponent<Text>().text = "" + afterSpeed;
        }

        if (isMaxLevel)
        {
            trans.Find("UpgradeList/Btn-Acc/Icon-Gold").gameObject.SetActive(false);
            trans.Find("UpgradeList/Btn-Acc/Icon-Diamond").gameObject.SetActive(false);
        }
        trans.Find("UpgradeList/Btn-Acc/Max").gameObject.SetActive(!isMaxLevel);

        level = LocalDB.getCarNosSpeedLevel(curCarIdx);
        performance += 3 * XGameConfigs.instance.nosSpeedPerLevel * level;
        trans.Find("UpgradeList/Btn-NosSpeed/Lab-Level").GetComponent<Text>().text = "" + (level + 1);
        isMaxLevel = level >= levelLimit;
        if (isMaxLevel)
        {
            trans.Find("UpgradeList/Btn-NosSpeed/Lab- After").GetComponent<Text>().text = "Max";
        }
        else
        {
            isFullLevel = false;
            type = XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].priceType;

            if (type == XGameConfigs.PriceType.Gold)
            {
                trans.Find("UpgradeList/Btn-NosSpeed/Icon-Gold/Lab-Price").GetComponent<Text>().text =
                    "" + (int)(XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].nosSpeed * (1 + off));
            }
            else if (type == XGameConfigs.PriceType.Diamond)
            {
                trans.Find("UpgradeList/Btn-NosSpeed/Icon-Diamond/Lab-Price").GetComponent<Text>().text =
                    "" + (int)(XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].nosSpeed * (1 + off));
            }

            trans.Find("UpgradeList/Btn-NosSpeed/Icon-Gold").gameObject.SetActive(type == XGameConfigs.PriceType.Gold);
            trans.Find("UpgradeList/Btn-NosSpeed/Icon-Diamond").gameObject.SetActive(type == XGameConfigs.PriceType.Diamond);

            originSpeed = XGameConfigs.instance.cars[curCarIdx].nosSpeed + (level * XGameConfigs.instance.nosSpeedPerLevel);
            afterSpeed = XGameConfigs.instance.cars[curCarIdx].nosSpeed + ((level + 1) * XGameConfigs.instance.nosSpeedPerLevel);
            trans.Find("UpgradeList/Btn-NosSpeed/Max/Lab-Before").GetComponent<Text>().text = "" + originSpeed;
            trans.Find("UpgradeList/Btn-NosSpeed/Lab- After").GetComponent<Text>().text = "" + afterSpeed;
        }

        if (isMaxLevel)
        {
            trans.Find("UpgradeList/Btn-NosSpeed/Icon-Gold").gameObject.SetActive(false);
            trans.Find("UpgradeList/Btn-NosSpeed/Icon-Diamond").gameObject.SetActive(false);
        }
        trans.Find("UpgradeList/Btn-NosSpeed/Max").gameObject.SetActive(!isMaxLevel);

        level = LocalDB.getCarHandleLevel(curCarIdx);
        performance += 6 * XGameConfigs.instance.handlePerLevel * level;
        trans.Find("UpgradeList/Btn-Handle/Lab-Level").GetComponent<Text>().text = "" + (level + 1);
        isMaxLevel = level >= levelLimit;
        if (isMaxLevel)
        {
            trans.Find("UpgradeList/Btn-Handle/Lab- After").GetComponent<Text>().text = "Max";
        }
        else
        {
            isFullLevel = false;
            type = XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].priceType;
            if (type == XGameConfigs.PriceType.Gold)
            {
                trans.Find("UpgradeList/Btn-Handle/Icon-Gold/Lab-Price").GetComponent<Text>().text =
                    "" + (int)(XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].handle * (1 + off));
            }
            else if (type == XGameConfigs.PriceType.Diamond)
            {
                trans.Find("UpgradeList/Btn-Handle/Icon-Diamond/Lab-Price").GetComponent<Text>().text =
                    "" + (int)(XGameConfigs.instance.cars[curCarIdx].upgradePrices[level].handle * (1 + off));
            }

            trans.Find("UpgradeList/Btn-Handle/Icon-Gold").gameObject.SetActive(type == XGameConfigs.PriceType.Gold);
            trans.Find("UpgradeList/Btn-Handle/Icon-Diamond").gameObject.SetActive(type == XGameConfigs.PriceType.Diamond);

            originSpeed = XGameConfigs.instance.cars[curCarIdx].handle + (level * XGameConfigs.instance.handlePerLevel);
            afterSpeed = XGameConfigs.instance.cars[curCarIdx].handle + ((level + 1) * XGameConfigs.instance.handlePerLevel);
            trans.Find("UpgradeList/Btn-Handle/Max/Lab-Before").GetComponent<Text>().text = "" + originSpeed;
            trans.Find("UpgradeList/Btn-Handle/Lab- After").GetComponent<Text>().text = "" + afterSpeed;
        }

        if (isMaxLevel)
        {
            trans.Find("UpgradeList/Btn-Handle/Icon-Gold").gameObject.SetActive(false);
            trans.Find("UpgradeList/Btn-Handle/Icon-Diamond").gameObject.SetActive(false);
        }
        trans.Find("UpgradeList/Btn-Handle/Max").gameObject.SetActive(!isMaxLevel);

        // When all four stats are capped, the car is marked full once in LocalDB and the
        // full-upgrade button and its price are hidden; otherwise the full price with the VIP
        // factor is shown.
        if (isFullLevel)
        {
            if (!LocalDB.isCarFullLv(LocalDB.curCarIdx))
            {
                LocalDB.updateCarFullLv(LocalDB.curCarIdx, true);
            }
        }
        else
        {
            trans.Find("Icon/Price").GetComponent<Text>().text =
                "" + (int)(XGameConfigs.instance.cars[curCarIdx].fullUpgradePrice.price * (1 + off));
        }
        trans.Find("Btn-FullUpgrade").gameObject.SetActive(!isFullLevel);
        trans.Find("Icon").gameObject.SetActive(!isFullLevel);

        XUser.CarData carData = XUser.instance.GetCarData(curCarIdx);
        // carData.updateCarProperty is called first so the bars read the CarData as updated for
        // the new levels.
        carData.updateCarProperty();

        updateCarProperty(carData, performance);
    }

    /// <summary>
    /// Selects which upgrade button's "upgrade" flash resetUpgradeAnim drives.
    /// </summary>
    enum UpgradeType
    {
        TopSpeed,
        Acc,
        NosSpeed,
        Handle
    }

    void resetUpgradeAnim(UpgradeType type, bool show)
    {
        GameObject obj = null;
        switch (type)
        {
            case UpgradeType.Acc:
                obj = uiOperateUpgrade.transform.Find("UpgradeList/Btn-Acc/upgrade").gameObject;
                break;
            case UpgradeType.Handle:
                obj = uiOperateUpgrade.transform.Find("UpgradeList/Btn-Handle/upgrade").gameObject;
                break;
            case UpgradeType.NosSpeed:
                obj = uiOperateUpgrade.transform.Find("UpgradeList/Btn-NosSpeed/upgrade").gameObject;
                break;
            case UpgradeType.TopSpeed:
                obj = uiOperateUpgrade.transform.Find("UpgradeList/Btn-TopSpeed/upgrade").gameObject;
                break;
        }

        // Tweens on the flash object are killed first, so a repeat purchase restarts the flash
        // instead of letting an older timer hide the new one.
        Go.killAllTweensWithTarget(obj);
        if (show)
        {
            obj.SetActive(false);
            obj.SetActive(true);
            // An empty one-second tween serves as a timer: the flash object is switched off and on
            // to restart it, and hidden when the tween completes.
            Go.to(obj, 1f, new GoTweenConfig()
            ).setOnCompleteHandler((c) =>
            {
                obj.SetActive(false);
            });
        }
        else
        {
            obj.SetActive(false);
        }
    }

    void showCarEffect()
    {
        // Skipped when no effect prefab is assigned; the effect is spawned under carRoot at its
        // origin.
        if (carUnlockEffect != null)
        {
            Tools.Instantiate(carUnlockEffect, carRoot,
                Vector3.zero, Quaternion.identity, Vector3.one);
        }
    }

    /// <summary>
    /// Credits a completed purchase by billing id: fixed diamond amounts, a VIP level step or
    /// unlocked cars. Then any id of 0 or more sets the free-ad flag and closes the banner, and the
    /// balances and analytics are updated for every id.
    /// </summary>
    void paySuccess(int billingId)
    {
        switch (billingId)
        {
            case 1:
                LocalDB.updateDiamond(12);
                break;
            case 4:
                LocalDB.updateDiamond(110);
                break;
            case 6:
                LocalDB.updateDiamond(300);
                break;
            case 2:
                LocalDB.updateDiamond(36);
                break;
            case 5:
                LocalDB.updateDiamond(200);
                break;
            case 3:
                LocalDB.updateDiamond(60);
                break;
            case 77:
            case 88:
                // The level is raised first, so extraGetDiamond comes from the new level; from no
                // VIP (-1) it reads vipSet[0].
                LocalDB.updateVipLevel(LocalDB.vipLv + 1);
                LocalDB.updateDiamond(XGlobal.instance.vipSet[LocalDB.vipLv].extraGetDiamond);
                MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);
                if (shopDlg != null)
                {
                    shopDlg.buyVipSuccess();
                }
                break;
            case 7:
                // Gift ids unlock cars by name through updateCarUnlockedbyOnlyGift or by index
                // through updateCarUnlocked, refresh the shop's gift state, and after 0.2s force
                // the garage view onto a car from the pack.
                LocalDB.updateCarUnlockedbyOnlyGift("911", true); 
                shopDlg.checkCarGiftState();
                DelayInvoke.delayDo(() =>
                {
                    updateCurCar(6, true, false, false);
                }, 0.2f);

                break;
            case 8:
                LocalDB.updateCarUnlockedbyOnlyGift("Veneno", true);
                LocalDB.updateCarUnlockedbyOnlyGift("Veyron", true);
                LocalDB.updateCarUnlockedbyOnlyGift("Lykan", true);
                shopDlg.checkCarGiftState();
                DelayInvoke.delayDo(() =>
                {
                    updateCurCar(16, true, false, false);
                }, 0.2f);
                break;
            case 11:
                LocalDB.updateCarUnlocked(5, true);
                LocalDB.updateCarUnlocked(6, true);
                LocalDB.updateCarUnlocked(7, true);
                shopDlg.checkCarGiftState();
                DelayInvoke.delayDo(() =>
                {
                    updateCurCar(7, true, false, false);
                }, 0.2f);
                break;
            case 12:
                LocalDB.updateCarUnlocked(9, true);
                LocalDB.updateCarUnlocked(10, true);
                shopDlg.checkCarGiftState();
                DelayInvoke.delayDo(() =>
                {
                    updateCurCar(10, true, false, false);
                }, 0.2f);
                break;
            case 13:
                LocalDB.updateCarUnlocked(12, true);
                LocalDB.updateCarUnlocked(13, true);
                shopDlg.checkCarGiftState();
                DelayInvoke.delayDo(() =>
                {
                    updateCurCar(13, true, false, false);
                }, 0.2f);
                break;
            case 14:
                LocalDB.updateCarUnlocked(9, true);
                DelayInvoke.delayDo(() =>
                {
                    updateCurCar(9, true, false, false);
                }, 0.2f);
                break;
            case 15:
                LocalDB.updateCarUnlocked(3, true);
                DelayInvoke.delayDo(() =>
                {
                    updateCurCar(3, true, false, false);
                }, 0.2f);
                break;
            case 16:
                LocalDB.updateCarUnlocked(7, true);
                DelayInvoke.delayDo(() =>
                {
                    updateCurCar(7, true, false, false);
                }, 0.2f);
                break;
            case 17:
                LocalDB.updateCarUnlocked(11, true);
                DelayInvoke.delayDo(() =>
                {
                    updateCurCar(11, true, false, false);
                }, 0.2f);
                break;
            case 18:
                LocalDB.updateCarUnlocked(16, true);
                DelayInvoke.delayDo(() =>
                {
                    updateCurCar(16, true, false, false);
                }, 0.2f);
                break;
            case 19:
                LocalDB.updateCarUnlocked(6, true);
                LocalDB.updateDiamond(100);
                shopDlg.checkCarGiftState();
                DelayInvoke.delayDo(() =>
                {
                    updateCurCar(6, true, false, false);
                }, 0.2f);
                break;
        }
        // Any non-negative id, including ids without a case above, turns on the free-ad flag.
        if (billingId >= 0)
        {
            LocalDB.updateFreeAd(true);
            RiseSdk.Instance.CloseBanner();
        }

        MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);
        RiseSdk.Instance.TrackEvent("SuccessBilling", "BillingId", billingId.ToString());
    }

    void payFailed(int billingId)
    {
        // After 0.2s, if diamonds rose above the balance recorded before billing, the failure is
        // logged with the surplus (150 now against 100 before logs "50"); otherwise as a plain
        // failure.
        DelayInvoke.delayDo(() =>
        {
            if (LocalDB.diamond > XGlobal.beforeBillingDiamond)
            {
                RiseSdk.Instance.TrackEvent("FailedBilling",
                                                        "BillingId_" + billingId + "_DiamondAbnormal", "" + (LocalDB.diamond - XGlobal.beforeBillingDiamond));
            }
            else
            {
                RiseSdk.Instance.TrackEvent("FailedBilling", "BillingId", billingId.ToString());
            }
        }, 0.2f);
    }

    #region 加载AB包
    /// <summary>
    /// Guards StartLoadAB against repeat taps; the already-opened path returns with it set and
    /// LoadAB_car_CurCarIdx clears it when loading ends, while the other two paths clear it before
    /// returning.
    /// </summary>
    private bool lockBtn = false;
    public void StartLoadAB()
    {
        if (lockBtn)
            return;
        lockBtn = true;
        bool car_DownloadotherApp_abcar = LocalDB.IsDownloadotherApp_abcar(curCarIdx);//判断用户是否需要下载该车
        bool car_Openednother_ABcar = LocalDB.IsOpenednotherApp_abcar(curCarIdx);//判断是否已经下载该车
        // An already opened car loads its bundle; a downloaded car launches its app by package
        // name and loads; otherwise the app's store page is opened.
        if (car_Openednother_ABcar)
        {
            /* 已经下载 */
            StartCoroutine(LoadAB_car_CurCarIdx());
            return;
        }
        else if (car_DownloadotherApp_abcar)
        {
            /* 只打开 */
            RiseSdk.Instance.LaunchApp(XGameConfigs.instance.cars[curCarIdx].otherpkgName);
            StartCoroutine(LoadAB_car_CurCarIdx());
        }
        else
        {

            /* 下载 */
            string channel_coed = RiseSdk.Instance.GetConfig(1);
            string offlineCode = RiseSdk.Instance.GetConfig(10);
            // The store link is otherpkgName followed by a referrer whose utm_source is built from
            // SDK config values 1 and 10.
            string goolePlayurl = XGameConfigs.instance.cars[curCarIdx].otherpkgName + "&referrer=utm_source%3DFrom_" + channel_coed + "_" + offlineCode;
            RiseSdk.Instance.GetApp(goolePlayurl);
        }
        lockBtn = false;
    }
    
    IEnumerator LoadAB_car_CurCarIdx()//加载AB包里面的相对应的车辆
    {
        // Waits for the loader's coroutine on the LoadAB_Car instance for the car shown when
        // loading began; the free-car unlock runs only if the loader reports abIsDone, and the
        // button lock is released either way.
        yield return LoadAB_Car.Instance.StartCoroutine(LoadAB_Car.Instance.loadGetNew(curCarIdx));
        if (LoadAB_Car.Instance.abIsDone)
        {
            UnlockedCurCARshow();
        }
        lockBtn = false;
    }

    void UnlockedCurCARshow()
    {
        // A car with price 0 that is not priced as Other goes through onBuyCar, whose doBuy
        // succeeds at cost 0 because any balance is at least 0.
        if (XGameConfigs.instance.cars[curCarIdx].unlockPrice.price == 0 && XGameConfigs.instance.cars[curCarIdx].unlockPrice.priceType != XGameConfigs.PriceType.Other)
        {
            onBuyCar();
        }
    }

    /// <summary>
    /// Unlocks a free car without charging, with the same price rule as above; an owned car returns
    /// early, so the effect never plays twice.
    /// </summary>
    void unlockABCar(int carIdx)
    {
        if (XGameConfigs.instance.cars[carIdx].unlockPrice.price == 0 && XGameConfigs.instance.cars[carIdx].unlockPrice.priceType != XGameConfigs.PriceType.Other)
        {
            if (LocalDB.isCarUnlocked(carIdx))
                return;
            showCarEffect();
            LocalDB.updateCarUnlocked(carIdx, true);
        }
    }
    #endregion

    #region 切换车库  其他弹框与背景处理保持一致
    /// <summary>
    /// Keeps the screen behind a popup consistent, using curPopupState as the old popup and ps as
    /// the new one. DriverInfo overlays without blur or layout changes. Closing any other popup
    /// unblurs and forces the garage car list. Opening one blurs and hides the car menu and stats,
    /// while Shop and ABTopDownloadsDlg also force the garage car list underneath.
    /// </summary>
    void SetOtherInGarageUi(PopupState ps)
    {
        // Opening driver info over another popup first returns to a forced garage car list.
        if (curPopupState != PopupState.None && ps == PopupState.DriverInfo)
        {
            SetState(State.Garage, true);
            SetGarageState(GarageState.CarList, true);
        }
        if (ps == PopupState.DriverInfo || (curPopupState == PopupState.DriverInfo && ps == PopupState.None))
        {
            return;
        }

        // Closing a popup always lands in the garage car list, even if it was opened from another
        // screen.
        if (curPopupState != PopupState.DriverInfo && ps == PopupState.None)
        {
            BgBlurOrReset(false);
            SetState(State.Garage, true);
            SetGarageState(GarageState.CarList, true);
            return;
        }

        if (ps != PopupState.DriverInfo)
        {
            BgBlurOrReset(true);
        }

        // Entering Garage unblurs in enterState, so the blur is applied again after forcing the
        // garage under the shop or downloads dialog.
        if (curState != State.Garage)
        {
            if (ps == PopupState.Shop || ps == PopupState.ABTopDownloadsDlg)
            {
                SetState(State.Garage, true);
                SetGarageState(GarageState.CarList, true);
                //背景处理
                BgBlurOrReset(true);
            }
        }

        if (ps == PopupState.Shop || ps == PopupState.ABTopDownloadsDlg)
        {
            if (curGarageState != GarageState.CarList)
            {
                SetGarageState(GarageState.CarList, true);
                //背景处理
                BgBlurOrReset(true);
            }
        }  

        // Outside CarList the garage panels are left as they are; in CarList the operate menu and
        // stat panel are hidden so the popup sits over the bare car.
        if (curGarageState != GarageState.CarList)
        {
            return;
        }
        else
        {
            if (ps == PopupState.DriverInfo)
            {
                return;
            }
            else
            {
                if (ps == PopupState.None)
                {
                    BgBlurOrReset(false);
                    if (uiOperateMenu.activeSelf && uiCarArgument.activeSelf)
                    {
                        return;
                    }
                    else
                    {
                        uiOperateMenu.SetActive(true);
                        uiCarArgument.SetActive(true);
                    }
                }
                else
                {
                    uiOperateMenu.SetActive(false);
                    uiCarArgument.SetActive(false);
                }
            }
        }
    }
    #endregion

    #region 背景设置
    /// <summary>
    /// Blurring disables UI raycasts for 0.35s, so clicks and OnBack are dropped during the
    /// transition; the camera blur turns on at once, BlurBG appears at 0.1s and the camera blur
    /// turns off again at 0.2s. Resetting turns off the camera blur and BlurBG at once and leaves
    /// raycasts alone.
    /// </summary>
    private void BgBlurOrReset(bool blur)
    {
        if (!blur)
        {
            Maincam.GetComponent<Blur>().enabled = false;
            BlurBG.SetActive(false);
        }
        else
        {
            GetComponent<GraphicRaycaster>().enabled = false;
            Maincam.GetComponent<Blur>().enabled = true;
            StartCoroutine(DelayInvoke.start(() => { BlurBG.SetActive(true); }, 0.1f));
            StartCoroutine(DelayInvoke.start(() => { Maincam.GetComponent<Blur>().enabled = false; }, 0.2f));
            StartCoroutine(DelayInvoke.start(() => { GetComponent<GraphicRaycaster>().enabled = true; }, 0.35f));
        }
    }
    #endregion
}
