// The "Garage" scene as the scripts expect it: what Unity's scene file holds. Roots, in load order:
// XGlobal, AudioPlayer, GamePrefabs (inactive prefabs), Main Camera, EventSystem, GarageRoot (3D: the
// CarRoot turntable), Canvas (GarageScene: TOP, Garage, MainMenu, WaitMask, SelectLevel, SelectMatch,
// AdToolPanel, the dialogs named after their classes), TipCanvas (TipManager), LoadingCanvas (UILoading).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static SceneKit;

/// <summary>
/// GarageBuilder fills the fields of GarageScene and its panels directly as it creates each object.
/// The path strings given to Obj, Img, Label and Btn become the object names that Host.Find
/// resolves and that Screen prints, so renaming one changes what a command must type.
/// </summary>
static class GarageBuilder
{
    public static void Build()
    {
        Begin();
        Globals();
        // Several of these clip names are used again by later steps: "Tip" and "GetCar" by the
        // tips' UIActiveSound components, and "LoadComplete" by Clip in Loading.
        Audio("BGM-Garage", "Tap", "Tip", "GetCar", "LoadComplete");
        // Globals runs before Prefabs, and both walk the same XGameConfigs.instance.cars list.
        // Each car therefore has carRange set before its standard model is built.
        XGamePrefabs prefabs = Prefabs();
        Camera cam = MainCamera();
        Obj(null, "EventSystem").AddComponent<EventSystem>();
        GameObject sceneRoot = Obj(null, "GarageRoot");
        Transform carRoot = Obj(sceneRoot.transform, "CarRoot").transform;
        carRoot.gameObject.AddComponent<Rigidbody>();
        DragRotate drag = carRoot.gameObject.AddComponent<DragRotate>();
        drag.minAngularSpeed = 0.3f;

        GameObject canvas = CanvasRoot("Canvas");
        canvas.AddComponent<GraphicRaycaster>();
        GarageScene g = canvas.AddComponent<GarageScene>();
        Transform c = canvas.transform;
        g.sceneRoot = sceneRoot;
        g.carRoot = carRoot;
        g.Maincam = cam;
        // This path only resolves because Prefabs built GamePrefabs/Other/CarUnlockEffect. If
        // either name changes, Transform.Find returns null and reading .gameObject throws
        // NullReferenceException.
        g.carUnlockEffect = prefabs.transform.Find("Other/CarUnlockEffect").gameObject;

        Top(c, g);
        Garage(c, g, drag);
        g.uiMainMenu = Add<UIMainMenu>(c, "MainMenu", false);
        Label(c, "MainMenu/Title", "STREET RACING");
        Btn(c, "MainMenu/Btn-Start", "START");
        Btn(c, "MainMenu/Btn-Setting", "SETTINGS");
        // WaitMask is created after TOP, Garage and MainMenu, and that order matters for which
        // taps it blocks.
        g.waitMask = Img(c, "WaitMask", false).gameObject;
        Label(c, "WaitMask/Text", "Loading...");
        // While WaitMask is active, Host.Refused blocks a tap on anything that comes before it in
        // a pre-order walk of the Canvas root. Those are Canvas itself, TOP, Garage and MainMenu.
        // WaitMask/Text, SelectLevel, SelectMatch, AdToolPanel, BlurBG and every dialog come after
        // it in the walk, so taps on them still land.
        g.waitMask.AddComponent<FullScreenMask>();
        // SelectLevel must be stored before Dialogs runs, because RegionCells reads
        // g.uiSelectLevel.
        g.uiSelectLevel = SelectLevel(c);
        g.uiSelectMatch = SelectMatch(c);
        g.adToolPanel = AdToolPanel(c);
        g.BlurBG = Img(c, "BlurBG", false).gameObject;
        Dialogs(c, g);

        // TipCanvas and LoadingCanvas are separate roots. DrawnBefore returns false across roots,
        // so WaitMask never blocks taps on the tips or the loading screen.
        Tips();
        g.uiLoadingCanvas = Loading();
    }

    /// <summary>XGlobal's inspector values; also each car's range sprite.</summary>
    static XGlobal Globals()
    {
        // Every value XGlobal's scripts read at start is set here, so these values replace
        // whatever an inspector would hold.
        XGlobal g = Obj(null, "XGlobal").AddComponent<XGlobal>();
        // This builds five VIP levels, i = 0..4, with rewards that scale by i + 1. Level 2, for
        // example, gets taskReward and achievementReward of about 0.3, carBuyOff of -0.15 and
        // extraGetDiamond of 150. Levels 2, 3 and 4 also get paintForFree.
        g.vipSet = Enumerable.Range(0, 5).Select(i => new XGlobal.VipSet
        {
            taskReward = 0.1f * (i + 1),
            achievementReward = 0.1f * (i + 1),
            paintForFree = i >= 2,
            carBuyOff = -0.05f * (i + 1),
            extraGetDiamond = 50 * (i + 1),
        }).ToArray();
        g.matchModeInfo = new[]
        {
            "Classic: finish first.", "Elimination: the last car is out every 20 seconds.", "1 VS 1: beat your rival.",
            "Time Trial: beat the clock.", "Test Drive: try the car.",
        };
        g.carRangeImg = Enum.GetNames(typeof(XGameConfigs.CarRange)).Select(n => NewSprite("Range-" + n)).ToArray();
        // A palette, then each car's own colour where the palette lacks it (as GarageScene.getColorIdx matches).
        var colors = new List<Color>
        {
            Color.white, Color.black, Color.red, Color.blue, Color.yellow, Color.green,
            new Color(1, 0.5f, 0), new Color(0.5f, 0, 0.5f),
        };
        foreach (XGameConfigs.Car car in XGameConfigs.instance.cars)
        {
            car.carRange = g.carRangeImg[(int)car.carRangeId];
            Color k = car.color;
            // A car colour counts as already present when its r, g and b are each within 0.02 of
            // some entry; alpha is ignored. For example, (1, 0.51, 0) matches the orange (1, 0.5,
            // 0) and is skipped, while (1, 0.53, 0) is added. A second car with the same colour
            // then matches the entry just added, so each distinct colour appears once.
            if (!colors.Any(p => Mathf.Abs(p.r - k.r) < 0.02f && Mathf.Abs(p.g - k.g) < 0.02f && Mathf.Abs(p.b - k.b) < 0.02f))
                colors.Add(k);
        }
        // The first eight entries are always the fixed palette. Any new car colours follow in the
        // order the cars are listed.
        g.carColors = colors.ToArray();
        // The guide race is a one-lap Classic race on GUIDE_SCENE with two racers, using cars 1
        // and 2. Its timeStar thresholds run 90, 75, 60 from first to last. obstacleAiCars is set
        // to an empty array, not left unset.
        g.guideMatch = new XGameConfigs.Match
        {
            type = XGameConfigs.MatchType.Classic,
            scene = XGlobal.XReadOnly.GUIDE_SCENE,
            showSceneName = "City Training",
            playerStartIdx = 2,
            lap = 1,
            timeStar = new[] { 90, 75, 60 },
            obstacleAiCars = new XGameConfigs.ObstacleAiCarSet[0],
            racers = new[]
            {
                new XGameConfigs.Racer { carIndex = 1, performance = 300 },
                new XGameConfigs.Racer { carIndex = 2, performance = 320 },
            },
        };
        // The current match and task list start as non-null empty values, so code that reads them
        // before anything is loaded gets empty data.
        g.curCfgMatch = new XGameConfigs.Match();
        g.taskIdxes = new int[0];
        return g;
    }

    /// <summary>
    /// XGamePrefabs with its list items, the unlock effect and one car per config car (its `standard`),
    /// kept under inactive holders as prefabs.
    /// </summary>
    static XGamePrefabs Prefabs()
    {
        GameObject root = Obj(null, "GamePrefabs");
        XGamePrefabs p = root.AddComponent<XGamePrefabs>();
        // Mission rows are added to this UI holder later, in ShopMissionControls, which finds it
        // by the path "GamePrefabs/UI". Renaming the holder breaks that lookup.
        Transform ui = Obj(root.transform, "UI", false, true).transform;

        GameObject match = Img(ui, "MatchListItem").gameObject;
        UIMatchListItem item = match.AddComponent<UIMatchListItem>();
        item.toggle = match.AddComponent<Toggle>();
        item.matchType = Label(match.transform, "MatchType");
        item.fieldName = Label(match.transform, "FieldName");
        // There are three lit stars and three gray stars, indexed 0..2. Stars are stored as
        // GameObjects and grayStars as Images, matching the two field types.
        item.stars = Enumerable.Range(0, 3).Select(i => Img(match.transform, "Stars/Star" + i).gameObject).ToArray();
        item.grayStars = Enumerable.Range(0, 3).Select(i => Img(match.transform, "GrayStars/Gray" + i)).ToArray();
        item.lockImage = Img(match.transform, "Lock");
        Label(item.lockImage.transform, "Text");
        p.uiMatchListItem = match;

        GameObject paint = Img(ui, "PaintListItem").gameObject;
        paint.AddComponent<UIButton>().bindData = new XGlobal.XVariant();
        Img(paint.transform, "Icon-Lock");
        p.uiPaintListItem = paint;

        Transform other = Obj(root.transform, "Other", false).transform;
        GameObject fx = Obj(other, "CarUnlockEffect");
        fx.AddComponent<ParticleSystem>();
        // The effect's FxAutoDestruct is set to Destroy as its finish action.
        fx.AddComponent<FxAutoDestruct>().finishAction = FxAutoDestruct.ActionWhenFinish.Destroy;

        // Each config car gets its own model object, named "Car-" plus the car's name. That object
        // is stored as car.standard.
        foreach (XGameConfigs.Car car in XGameConfigs.instance.cars)
            car.standard = Car(other, car.name);
        return p;
    }

    static GameObject Car(Transform parent, string name)
    {
        GameObject car = Obj(parent, "Car-" + name);
        CarInGarage c = car.AddComponent<CarInGarage>();
        Transform t = car.transform;
        c.bodyRenderer = Add<MeshRenderer>(t, "Body");
        c.frontLightGlass = Add<MeshRenderer>(t, "FrontLightGlass");
        c.centerAxis = Obj(t, "CenterAxis").transform;
        // CenterAxis sits 0.2 units forward of the car's origin on z.
        c.centerAxis.localPosition = new Vector3(0, 0, 0.2f);
        c.frontLightL = Add<LensFlare>(t, "FrontLightL");
        c.frontLightR = Add<LensFlare>(t, "FrontLightR");
        c.tailLightL = Add<LensFlare>(t, "TailLightL");
        c.tailLightR = Add<LensFlare>(t, "TailLightR");
        Add<Projector>(t, "Shadow");
        return car;
    }

    static Camera MainCamera()
    {
        GameObject cam = Obj(null, "Main Camera");
        // The MainCamera tag is what Unity's Camera.main looks for.
        cam.tag = "MainCamera";
        cam.AddComponent<Animator>();
        // Blur starts disabled, and the Camera component is added last and returned.
        cam.AddComponent<Blur>().enabled = false;
        return cam.AddComponent<Camera>();
    }

    /// <summary>The top bar: money, stars, shop buttons and the discount tip for a locked car.</summary>
    static void Top(Transform c, GarageScene g)
    {
        g.goldNum = Label(c, "TOP/Gold/Text");
        Btn(c, "TOP/Gold/Btn-MoneyAdd");
        g.diamondNum = Label(c, "TOP/Diamond/Text");
        Btn(c, "TOP/Diamond/Btn-DiamondAdd");
        g.totalStar = Label(c, "TOP/Star/Text");
        Btn(c, "TOP/vip", "VIP");
        Btn(c, "TOP/GIFTS", "GIFTS");
        Btn(c, "TOP/Btn-Back");
        // The buy-car tip groups its title, currency icons, price and two buttons under
        // TOP/BuyCarTip.
        Transform tip = Obj(c, "TOP/BuyCarTip").transform;
        Label(tip, "Title", "20% OFF THIS CAR!");
        Img(tip, "Diamond");
        Img(tip, "Gold");
        Label(tip, "Price");
        Btn(tip, "GetNow", "GET NOW");
        Btn(tip, "Later", "LATER");
    }

    /// <summary>The garage screen: car title, drag region, car list menu, paint, upgrade and stat panels.</summary>
    static void Garage(Transform c, GarageScene g, DragRotate drag)
    {
        Transform garage = Obj(c, "Garage").transform;
        g.uiGarage = garage.gameObject;
        // The drag region is an EventTrigger object inside Garage, and DragRotate takes its drag
        // input from it. Empty4Raycast sits on the same object.
        drag.dragRegion = Add<EventTrigger>(garage, "DragRegion");
        drag.dragRegion.gameObject.AddComponent<Empty4Raycast>();

        g.uiCarTitle = Obj(garage, "CarInfo/CarTitle");
        g.uiCarTitle.AddComponent<UICarTitle>();
        Label(g.uiCarTitle.transform, "Name");
        g.carRange = Img(g.uiCarTitle.transform, "Range");
        g.uiCarIndex = Label(garage, "CarInfo/CarIndex");
        Transform ab = Obj(garage, "CarInfo/AB_CarLocked", false).transform;
        Add<RawImage>(ab, "showUnload_ab_car");
        Btn(ab, "CarLocked/Btn-Buy", "DOWNLOAD");

        Transform menu = Obj(garage, "OperateCarList").transform;
        g.uiOperateMenu = menu.gameObject;
        Btn(menu, "Btn-Left");
        Btn(menu, "Btn-Right");
        Btn(menu, "MenuList/Btn-Color", "PAINT");
        Btn(menu, "MenuList/Btn-Upgrade", "UPGRADE");
        Img(menu, "MenuList/Btn-Upgrade/New");
        Btn(menu, "MenuList/Btn-Maintain", "MAINTAIN");
        Img(menu, "MenuList/Btn-Maintain/New");
        Img(menu, "CarLocked/Icon-Gold");
        Img(menu, "CarLocked/Icon-Diamond");
        Label(menu, "CarLocked/Text");
        Btn(menu, "CarLocked/Btn-Buy", "BUY");
        Btn(menu, "Btn-Next", "NEXT");
        Label(menu, "NeedsMaintain", "NEEDS MAINTENANCE");
        Img(menu, "Others/Icon-Lock");
        // Six "Others" buttons share one loop. Only their names differ, and none of them gets a
        // caption.
        foreach (string name in new[] { "BtnMission", "BtnShop", "Btn-AD2", "Btn-CDKEY", "Btn-AB_Top", "Btn-FreeGold" })
            Btn(menu, "Others/" + name);
        Btn(menu, "Others/Btn-DriverInfo");
        Img(menu, "Others/BtnMission/New");

        Transform color = Obj(garage, "OperateColor", false).transform;
        g.uiOperateColor = color.gameObject;
        g.uiCarColors = Obj(color, "CarColors");
        Img(color, "Icon");
        Label(color, "Icon/Price", "0");
        Btn(color, "Btn-Painting", "PAINT");
        Btn(color, "ads", "FREE");

        Transform upgrade = Obj(garage, "OperateUpgrade", false).transform;
        g.uiOperateUpgrade = upgrade.gameObject;
        // All four upgrade rows get the same set of child objects. The name "Lab- After" contains
        // a space, so a host command must quote any path through it, because Split breaks words at
        // unquoted spaces.
        foreach (string name in new[] { "Btn-TopSpeed", "Btn-Acc", "Btn-NosSpeed", "Btn-Handle" })
        {
            Transform b = Btn(upgrade, "UpgradeList/" + name).transform;
            Label(b, "Lab-Level");
            Label(b, "Lab- After");
            Img(b, "Icon-Gold");
            Label(b, "Icon-Gold/Lab-Price");
            Img(b, "Icon-Diamond");
            Label(b, "Icon-Diamond/Lab-Price");
            Obj(b, "Max");
            Label(b, "Max/Lab-Before");
            Img(b, "upgrade", false);
        }
        Img(upgrade, "Icon");
        Label(upgrade, "Icon/Price");
        Btn(upgrade, "Btn-FullUpgrade", "FULL UPGRADE");

        Transform arg = Obj(garage, "CarArgument").transform;
        g.uiCarArgument = arg.gameObject;
        arg.gameObject.AddComponent<Animator>();
        Label(arg, "BG-CarValue/Lab-Value");
        // Each bar is assigned to both the panel and GarageScene, so both fields refer to the same
        // UIProgressBar.
        UICarArgumentPanel panel = arg.gameObject.AddComponent<UICarArgumentPanel>();
        panel.topSpd = g.uiTopSpd = Bar(arg, "TopSpeed");
        panel.acc = g.uiAcc = Bar(arg, "Acc");
        panel.nosSpd = g.uiNosSpd = Bar(arg, "NosSpeed");
        panel.handle = g.uiHandle = Bar(arg, "Handle");
    }

    static UIProgressBar Bar(Transform parent, string name)
    {
        GameObject bar = Obj(parent, name);
        Label(bar.transform, "Text-Num");
        Image fill = Img(bar.transform, "Fill");
        // The fill is sized 200 by 20 before UIProgressBar takes it as imgFill.
        fill.rectTransform.sizeDelta = new Vector2(200, 20);
        UIProgressBar p = bar.AddComponent<UIProgressBar>();
        p.imgFill = fill;
        return p;
    }

    /// <summary>The region list: eight fixed slots (LevelItem0..7) under Panel/Panel.</summary>
    static UISelectLevel SelectLevel(Transform c)
    {
        Transform sel = Obj(c, "SelectLevel", false).transform;
        UISelectLevel s = sel.gameObject.AddComponent<UISelectLevel>();
        Label(sel, "Title", "SELECT REGION");
        s.levelItemScrollView = Add<ScrollRect>(sel, "Panel");
        s.levelItemRoot = RectObj(sel, "Panel/Panel");
        // The ScrollRect's content is the slot root. Host's scroll command moves this content's
        // anchoredPosition.
        s.levelItemScrollView.content = s.levelItemRoot;
        // GridAndLoop is added disabled. RegionCells, called from Dialogs, sets its cell width
        // afterwards.
        s.levelItemRoot.gameObject.AddComponent<GridAndLoop>().enabled = false;
        s.levelItems = new List<Transform>();
        // This creates eight slots, LevelItem0 to LevelItem7, all inactive, in order. RegionCells
        // positions them by their index in levelItems.
        for (int i = 0; i < 8; i++)
        {
            Transform item = Obj(s.levelItemRoot, "LevelItem" + i, false).transform;
            item.gameObject.AddComponent<RawImage>();
            item.gameObject.AddComponent<Button>();
            UILevelItem li = item.gameObject.AddComponent<UILevelItem>();
            li.sceneName = Label(item, "Name");
            Label(item, "AllStar/Text");
            Label(item, "UnlockStar", "LOCKED");
            Label(item, "Update", "UPDATE");
            Label(item, "LoadingRes", "GET NEW VERSION");
            Img(item, "Icon_Hot");
            li.unDownloadTrans = Label(item, "UnDownload", "DOWNLOAD").transform;
            s.levelItems.Add(item);
        }
        Btn(sel, "Btn-Back");
        return s;
    }

    /// <summary>The match list of a region with its details, race button and unlock panel.</summary>
    static UISelectMatch SelectMatch(Transform c)
    {
        Transform sel = Obj(c, "SelectMatch", false).transform;
        UISelectMatch s = sel.gameObject.AddComponent<UISelectMatch>();
        Label(sel, "Title/BG/Lab-StarCount");
        s.uiLevelName = Label(sel, "Title/LevelName");
        Transform panel = Obj(sel, "Panel").transform;
        panel.gameObject.AddComponent<Animator>();
        GameObject race = Btn(panel, "Btn-RaceNow", "RACE NOW");
        race.AddComponent<Animator>();
        race.GetComponent<Image>().material = new Material(Shader.Find("UI/Default"));
        RectTransform content;
        // Scroll returns the ScrollRect and passes out its content. The content gets a ToggleGroup
        // for the match items.
        s.uiMatchListScrollView = Scroll(panel, "MatchList", out content);
        s.uiMatchItemRoot = content;
        content.gameObject.AddComponent<ToggleGroup>();
        s.uiPicture = Add<RawImage>(panel, "Picture");
        s.uiPicture.gameObject.AddComponent<UIFadeImage>();
        s.uiFieldName = Label(panel, "FieldName");
        s.modeInfo = Label(panel, "ModeInfo");
        s.bestTime = Label(panel, "BestTime");
        s.limitCarInfo = Label(panel, "LimitCar");
        Btn(panel, "Btn-Left");
        Btn(panel, "Btn-Right");
        Transform unlock = Obj(sel, "Unlock", false).transform;
        Label(unlock, "BG/Title", "REGION LOCKED");
        Label(unlock, "BG/StarNum");
        Label(unlock, "BG/MoneyNum");
        Btn(unlock, "Btn-Unlock", "UNLOCK");
        Btn(unlock, "Btn-Close");
        // There are eight page dots, Dot0 to Dot7, the same count as the region slots.
        s.pageIcons = Enumerable.Range(0, 8).Select(i => Img(sel, "Pages/Dot" + i)).ToArray();
        Btn(sel, "Btn-Back");
        return s;
    }

    /// <summary>The last step before a race: the ad box for a full-nitro start.</summary>
    static Transform AdToolPanel(Transform c)
    {
        Transform p = Obj(c, "AdToolPanel", false).transform;
        Label(p, "Panel/Title", "READY?");
        // Btn returns the button's GameObject, so the Animator goes onto the ADbox button itself.
        Btn(p, "Panel/ADbox").AddComponent<Animator>();
        Label(p, "Panel/ADbox/Text", "WATCH AN AD: FULL NITRO START");
        Label(p, "Panel/Guide ", "TAP THE BOX!");
        Btn(p, "Panel/Btn-Start", "START");
        return p;
    }

    static T Dialog<T>(Transform c, string title) where T : BaseUI
    {
        // Each dialog is named after its class, so its path is Canvas/<ClassName>, for example
        // Canvas/ShopDlg. The component is added last, after the Title label exists.
        GameObject dlg = Img(c, typeof(T).Name, false).gameObject;
        Label(dlg.transform, "Title", title);
        return dlg.AddComponent<T>();
    }

    /// <summary>The region slots one cell apart: the cell GridAndLoop loops them by.</summary>
    static void RegionCells(UISelectLevel s)
    {
        // Slot i is placed at x = i × 170, the same as the cell width. Slot 0 sits at 0 and slot 7
        // at 1190. If the root has no GridAndLoop, GetComponent returns null and this line throws.
        s.levelItemRoot.GetComponent<GridAndLoop>().cellWidth = 170;
        for (int i = 0; i < s.levelItems.Count; i++)
            ((RectTransform)s.levelItems[i]).anchoredPosition = new Vector2(i * 170, 0);
    }

    /// <summary>Every GarageScene dialog, inactive, named after its class.</summary>
    static void Dialogs(Transform c, GarageScene g)
    {
        RegionCells(g.uiSelectLevel);
        g.driverInfo = Dialog<DriverInfo>(c, "DRIVER");
        g.maintainTimerDlg = Dialog<MaintainTimerDlg>(c, "REPAIRING");
        g.missionDlg = Dialog<MissionDlg>(c, "MISSIONS");
        RectTransform content;
        g.missionDlg.achieveScroll = Scroll(g.missionDlg.transform, "Achieve", out content);

        ShopDlg shop = g.shopDlg = Dialog<ShopDlg>(c, "SHOP");
        shop.tabs = new[] { "Diamond", "Vip", "CarGift" }.Select(n => Obj(shop.transform, "Tabs/" + n)).ToArray();
        Label(shop.transform, "Tabs/Diamond/Text", "DIAMONDS");
        Label(shop.transform, "Tabs/Vip/Text", "VIP");
        shop.vipLevelTxt = Label(shop.transform, "Tabs/Vip/VipLevel");
        // The gift labels come out as Gift0 "911 GIFT" and Gift1 "SUPERCAR GIFT".
        // ShopMissionControls later adds the buy buttons under these exact paths.
        shop.carGifts = new[] { "911 GIFT", "SUPERCAR GIFT" }
            .Select((text, i) => Label(shop.transform, "Tabs/CarGift/Gift" + i, text).gameObject).ToArray();

        LoginRewardDlg login = g.loginRewardDlg = Dialog<LoginRewardDlg>(c, "DAILY REWARD");
        // Only cars marked NowUse are candidates for the day-7 reward.
        List<XGameConfigs.Car> used = XGameConfigs.instance.cars.Where(car => car.NowUse).ToList();
        // This creates seven reward sets, one per login day, with index 0 for day 1.
        login.rewardSet = Enumerable.Range(0, 7).Select(i => new LoginRewardDlg.RewardSet()).ToArray();
        // The index is clamped to the last used car. If LOGIN_DAY_7_CAR is 5 and three cars are in
        // use, used[2] is chosen. If no car has NowUse, the index becomes -1 and the list throws
        // ArgumentOutOfRangeException.
        login.rewardSet[6].carName = used[Math.Min(XGlobal.XReadOnly.LOGIN_DAY_7_CAR, used.Count - 1)].name;

        g.freeCoinDlg = Dialog<FreeCoinDlg>(c, "FREE COINS");
        g.setting = Dialog<SettingDlg>(c, "SETTINGS");
        g.rankDlg = Dialog<RankDlg>(c, "RANK");
        g.changeNameDlg = Dialog<ChangeNameDlg>(c, "YOUR NAME");
        g.changeNameDlg.inputTxt = Add<InputField>(g.changeNameDlg.transform, "Input");
        Btn(g.changeNameDlg.transform, "Submit", "OK");
        g.maintainDlg = Dialog<MaintainDlg>(c, "MAINTENANCE");
        g.noticeDlg = Dialog<NoticeDlg>(c, "NOTICE");
        g.noticeDlg.noticeTxt = Label(g.noticeDlg.transform, "Text");
        g.cdKeyDlg = Dialog<CDKeyDlg>(c, "CD KEY");
        g.cdKeyDlg.inputTxt = Add<InputField>(g.cdKeyDlg.transform, "Input");
        Btn(g.cdKeyDlg.transform, "Confirm", "OK");
        Btn(g.cdKeyDlg.transform, "FaceBook");
        Btn(g.cdKeyDlg.transform, "Btn-Close");
        g.activeSaleDlg = Dialog<ActiveSaleDlg>(c, "SALE");

        CarSaleDlg sale = g.carSaleDlg = Dialog<CarSaleDlg>(c, "CAR SALE");
        Transform s = sale.transform;
        sale.onlyCarPanel = Obj(s, "OnlyCarPanel").transform;
        sale.testDrivePanel = Obj(s, "TestDrivePanel").transform;
        sale.levelCarPanel = Obj(s, "LevelCarPanel").transform;
        // Only the two panels listed here get currency icons and PriceAfter. levelCarPanel gets
        // none, and only the test-drive panel also gets PriceBefore.
        foreach (Transform p in new[] { sale.onlyCarPanel, sale.testDrivePanel })
        {
            Img(p, "IconDiamond");
            Img(p, "IconGold");
            Label(p, "PriceAfter");
        }
        Label(sale.testDrivePanel, "PriceBefore");
        Btn(sale.onlyCarPanel, "OnlyCar", "BUY");
        Btn(sale.testDrivePanel, "TestCar", "BUY");
        Btn(sale.onlyCarPanel, "LevelCar", "BUY NOW");
        Btn(s, "ads", "FREE TRIAL");
        Btn(s, "Btn-NotBuy", "NO THANKS");

        ABTopDownloadsDlg top = g.abTopDownloadsDlg = Dialog<ABTopDownloadsDlg>(c, "TOP DOWNLOADS");
        Transform t = top.transform;
        top.scroll = Add<ScrollRect>(t, "Scroll");
        top.ablevelPanel = RectObj(top.scroll.transform, "LevelList");
        top.abcarPanel = RectObj(top.scroll.transform, "CarList");
        // The scroll starts showing the car list, while the region list is built beside it.
        top.scroll.content = top.abcarPanel;
        // The row template is inactive and kept as originItem.
        GameObject item = Obj(top.scroll.transform, "Item", false);
        ABDownloadsItem ai = top.originItem = item.AddComponent<ABDownloadsItem>();
        ai.rankTxt = Label(item.transform, "Rank");
        ai.nameTxt = Label(item.transform, "Name");
        ai.hotNumTxt = Label(item.transform, "Hot");
        ai.stateTxt = Label(item.transform, "State");
        ToggleGroup group = Add<ToggleGroup>(t, "Tabs");
        top.ablevelBtn = Add<Toggle>(t, "Tabs/Level");
        top.abcarBtn = Add<Toggle>(t, "Tabs/Car");
        Label(t, "Tabs/Level/Text", "REGIONS");
        Label(t, "Tabs/Car/Text", "CARS");
        // Both tabs share one ToggleGroup, and each tab's value change is wired to its own
        // handler.
        top.ablevelBtn.group = top.abcarBtn.group = group;
        top.ablevelBtn.onValueChanged.AddListener(top.onABLevelTab);
        top.abcarBtn.onValueChanged.AddListener(top.onABcarTab);
        Btn(t, "Btn-Close");
        // These three calls come last because they fill in dialogs assigned above. They read
        // freeCoinDlg, maintainDlg, shopDlg, missionDlg, setting, loginRewardDlg and driverInfo.
        FreeControls(g);
        ShopMissionControls(g);
        SettingRewardDriverControls(g);
    }

    /// <summary>FreeCoinDlg's gold and diamond buttons; MaintainDlg's wear; the free-repair buttons.</summary>
    static void FreeControls(GarageScene g)
    {
        GameObject gold = Btn(g.freeCoinDlg.transform, "Btn-Gold", "FREE");
        g.freeCoinDlg.goldBtn = gold.GetComponent<Button>();
        // This reads the caption child that Btn created under the button, named Text. If that
        // child is missing, Find returns null and GetComponent throws.
        g.freeCoinDlg.goldTxt = gold.transform.Find("Text").GetComponent<Text>();
        GameObject diamond = Btn(g.freeCoinDlg.transform, "Btn-Diamond", "FREE");
        g.freeCoinDlg.diamondBtn = diamond.GetComponent<Button>();
        g.freeCoinDlg.diamondTxt = diamond.transform.Find("Text").GetComponent<Text>();
        g.maintainDlg.wearTxt = Label(g.maintainDlg.transform, "Wear");
        g.maintainDlg.freeRepairBtn = Btn(g.maintainDlg.transform, "Btn-FreeRepair", "FREE REPAIR");
        g.maintainTimerDlg.freeRepairBtn = Btn(g.maintainTimerDlg.transform, "Btn-FreeRepair", "FREE REPAIR");
    }

    /// <summary>
    /// The shop's pack, VIP and gift buttons; the mission lists and their row prefab (under GamePrefabs/UI,
    /// 100 high).
    /// </summary>
    static void ShopMissionControls(GarageScene g)
    {
        Transform shop = g.shopDlg.transform;
        // This creates six diamond packs. The pack size is used in both the name and the caption,
        // for example BuyDiamond12 with "12 DIAMONDS".
        foreach (int n in new[] { 12, 36, 60, 110, 200, 300 })
            Btn(shop, "Tabs/Diamond/BuyDiamond" + n, n + " DIAMONDS");
        Btn(shop, "Tabs/Vip/BuyVipNormal", "BUY VIP");
        Btn(shop, "Tabs/CarGift/Gift0/BuyCarGift1", "BUY");
        Btn(shop, "Tabs/CarGift/Gift1/BuyCarGift2", "BUY");

        MissionDlg m = g.missionDlg;
        // The Task list's content is not needed, so it is discarded.
        m.taskScroll = Scroll(m.transform, "Task", out _);
        // Host.Find without brackets goes to EngineHost.FindPath, which also finds the inactive
        // prefab holder. The mission row template is created there, sized 600 by 100.
        m.missionItem = Obj(Host.Find("GamePrefabs/UI").transform, "MissionItem");
        ((RectTransform)m.missionItem.transform).sizeDelta = new Vector2(600, 100);
        Label(m.missionItem.transform, "Name");
        Label(m.missionItem.transform, "Progress");
        Btn(m.missionItem.transform, "Claim", "CLAIM").AddComponent<UIDataCart>().bindData = new XGlobal.XVariant();
    }

    /// <summary>SettingDlg's sliders, toggles and close button; LoginRewardDlg's days and claim button; DriverInfo's name.</summary>
    static void SettingRewardDriverControls(GarageScene g)
    {
        SettingDlg s = g.setting;
        Transform t = s.transform;
        s.musicSlider = Add<Slider>(t, "Music");
        s.soundSlider = Add<Slider>(t, "Sound");
        s.shakeToggle = Add<Toggle>(t, "Shake");
        s.blurToggle = Add<Toggle>(t, "Blur");
        s.qualityToggle = Add<Toggle>(t, "HighQuality");
        s.musicSlider.onValueChanged.AddListener(s.onMusicVolume);
        s.soundSlider.onValueChanged.AddListener(s.onSoundVolume);
        s.shakeToggle.onValueChanged.AddListener(s.onShake);
        s.blurToggle.onValueChanged.AddListener(s.onBlur);
        s.qualityToggle.onValueChanged.AddListener(s.onHighQuality);
        ToggleGroup control = Add<ToggleGroup>(t, "Control");
        s.controlToggles = new[] { "Touch", "Tilt" }.Select(n => Add<Toggle>(t, "Control/" + n)).ToArray();
        // Only the Tilt toggle, at index 1, gets a listener. Touch takes part in the group but has
        // no handler.
        s.controlToggles[1].onValueChanged.AddListener(s.onTilt);
        ToggleGroup cam = Add<ToggleGroup>(t, "Camera");
        // All three camera toggles share one group and call onCamMode on every change.
        s.camToggles = Enumerable.Range(0, 3).Select(i => Add<Toggle>(t, "Camera/Cam" + i)).ToArray();
        foreach (Toggle toggle in s.controlToggles)
            toggle.group = control;
        foreach (Toggle toggle in s.camToggles)
        {
            toggle.group = cam;
            toggle.onValueChanged.AddListener(s.onCamMode);
        }
        // names and captions are parallel arrays of ten entries. Index 7, for example, pairs
        // "Camera/Cam0" with "CHASE CAMERA". The loop runs over names.Length, so a shorter
        // captions array would throw IndexOutOfRangeException.
        string[] names = { "Music", "Sound", "Shake", "Blur", "HighQuality", "Control/Touch", "Control/Tilt", "Camera/Cam0", "Camera/Cam1", "Camera/Cam2" };
        string[] captions = { "MUSIC", "SOUND", "SHAKE", "BLUR", "HIGH QUALITY", "TOUCH", "TILT", "CHASE CAMERA", "NEAR CAMERA", "COCKPIT CAMERA" };
        for (int i = 0; i < names.Length; i++)
            Label(t, names[i] + "/Label", captions[i]);
        Btn(t, "Btn-Close");

        LoginRewardDlg login = g.loginRewardDlg;
        login.rewardSet[2].carName = XGameConfigs.instance.cars[XGlobal.XReadOnly.LOGIN_DAY_3_CAR].name;
        // Days are numbered from 1, so dayItems[0] is Days/Day1 and dayItems[6] is Days/Day7.
        login.dayItems = Enumerable.Range(1, 7).Select(day =>
        {
            Transform d = Obj(login.transform, "Days/Day" + day).transform;
            Label(d, "Title", "DAY " + day);
            Label(d, "Car");
            Label(d, "Today", "TODAY", false);
            return d;
        }).ToArray();
        Btn(login.transform, "Claim", "CLAIM");

        g.driverInfo.nameTxt = Label(g.driverInfo.transform, "Name");
    }

    /// <summary>TipManager and its tips (all hidden).</summary>
    static void Tips()
    {
        GameObject root = CanvasRoot("TipCanvas");
        Transform t = root.transform;
        // TipManager sits on its own canvas root, so WaitMask never blocks its buttons.
        TipManager tm = root.AddComponent<TipManager>();
        Btn(t, "MaskBtn");
        tm.normalTip = Img(t, "NormalTip", false).transform;
        Label(tm.normalTip, "Text");
        // Each tip names its own clip, "Tip" and "GetCar", both of which Build registered through
        // Audio.
        tm.normalTip.gameObject.AddComponent<UIActiveSound>().activeSoundNames = new[] { "Tip" };
        tm.getCarTip = Img(t, "GetCarTip", false).transform;
        Label(tm.getCarTip, "Title", "NEW CAR!");
        Img(tm.getCarTip, "carkey/levels");
        Img(tm.getCarTip, "Image");
        Label(tm.getCarTip, "Image/Text");
        Btn(tm.getCarTip, "Btn-OK", "OK");
        tm.getCarTip.gameObject.AddComponent<UIActiveSound>().activeSoundNames = new[] { "GetCar" };
        tm.payPushTip = Img(t, "PayPushTip", false).transform;
        Label(tm.payPushTip, "Text", "BECOME VIP: FREE PAINT AND DISCOUNTS!");
        Btn(tm.payPushTip, "Btn-Go", "GO");
        tm.ratePushTip = Img(t, "RatePushTip", false).transform;
        Label(tm.ratePushTip, "Text", "ENJOYING THE GAME? RATE US!");
        Btn(tm.ratePushTip, "Btn-Rate", "RATE");
        Btn(tm.ratePushTip, "Btn-No", "NO");
        tm.suggestion = Img(t, "Suggestion", false).transform;
        Label(tm.suggestion, "Text", "TELL US WHAT TO IMPROVE");
        Btn(tm.suggestion, "Btn-Submit", "SUBMIT");
    }

    /// <summary>The loading screen (UILoading keeps it across scene loads).</summary>
    static GameObject Loading()
    {
        GameObject root = CanvasRoot("LoadingCanvas");
        Transform l = Obj(root.transform, "Loading").transform;
        // UILoading goes on the canvas root, while its texts sit under the Loading child.
        UILoading u = root.AddComponent<UILoading>();
        u.levelTxt = Label(l, "Title/Level");
        u.sceneTxt = Label(l, "Title/Scene");
        // This creates six player rows, Player0 to Player5, each with Car and Name labels.
        u.playerList = Enumerable.Range(0, 6).Select(i =>
        {
            Transform p = Obj(l, "Player/Player" + i).transform;
            Label(p, "Car");
            Label(p, "Name");
            return p;
        }).ToArray();
        u.tipsTxt = Label(l, "Tips");
        u.loadCircleTip = Img(l, "LoadCircle").gameObject;
        u.TouchTxt = Label(l, "TouchText", "TAP TO START");
        // "LoadComplete" matches one of the clip names Build passed to Audio.
        u.loadCompleteClip = Clip("LoadComplete");
        return root;
    }
}
