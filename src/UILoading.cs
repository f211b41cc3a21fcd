/*
 * A loading screen kept as a single static instance: Awake destroys any earlier copy and keeps
 * this one across scene loads. LoadGameLevel and LoadGarageLevel set the shared gotoGame flag,
 * refill the screen through init, and start a coroutine. That coroutine loads the scene directly
 * with LoadLevelAsync, or through LoadScenes for a packaged level on Android, and then sets
 * LevelisLoaded. FixedUpdate handles that flag once. For a race it hides the spinner, plays a
 * completion sound and leaves the screen up until OnTap starts the race. For the garage it runs
 * the completion action and hides the screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UILoading : MonoBehaviour
{
	private bool LevelisLoaded;
    public Text tipsTxt;
    public GameObject loadCircleTip;
    public AudioClip loadCompleteClip;

    public Text levelTxt;
    public Text sceneTxt;
    public Transform[] playerList;

    public Text TouchTxt;

    private static UILoading instance;
    /// <summary>
    /// Static, so it outlives instances. init reads it, which is why both loaders set it before
    /// they call init.
    /// </summary>
    static bool gotoGame = true;

    /// <summary>
    /// Gates OnTap, and stops FixedUpdate from handling the same load twice.
    /// </summary>
    private bool loadingComplete;
    /// <summary>
    /// Only the first packaged load creates the LoadScenes object, which persists across scenes
    /// after that.
    /// </summary>
    private bool firstLoad = true;
    private AsyncOperation loadingOperation;
    private System.Action completeAction;

    void Awake()
    {
        if (instance != null)
            Destroy(instance.gameObject);

        instance = this;

        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        
        init();
    }

	void FixedUpdate()
    {
		// Clearing LevelisLoaded and setting loadingComplete in the same step makes this branch
		// run once per load.
		if (LevelisLoaded && !loadingComplete)
		{
			LevelisLoaded = false;
			loadingComplete = true;

			XGlobal.gc();
			if (gotoGame)
			{
				loadCircleTip.SetActive(false);
				// The sound object is destroyed after the clip's length has passed.
				AudioSource sound = AudioPlayer.instance.createSoundSource(XCarCamera.instance.transform, 10f, 1f, loadCompleteClip,false,true);

				DelayInvoke.delayDo(() =>
				{
					if (sound != null)
						Destroy(sound.gameObject);
				},loadCompleteClip.length);
			}
			else
			{
				if (completeAction != null)
				{
					completeAction();
					// Cleared after the call, so each stored action runs at most once.
					completeAction = null;
				}
				gameObject.SetActive(false);
			}
		}
    }

    private bool tapped;

    public void OnTap()
    {
        // tapped blocks a second tap from starting the race twice, and the Garage check stops a tap
        // from starting a race there.
        if (!tapped && loadingComplete && Application.loadedLevelName != XGlobal.XReadOnly.GARAGE_SCENE_NAME)
        {
            tapped = true;

            FindObjectOfType<RaceScene>().StartRacing();
            gameObject.SetActive(false);
            if (LocalDB.isHightQuality())
            {
                // High quality renders at 90% of the stored screen size with antialiasing off;
                // otherwise the game renders at 50% with antialiasing set to 4. For example,
                // 1920x1080 becomes 1728x972 or 960x540.
                Screen.SetResolution((int)(XGlobal.screenW * 0.9f), (int)(XGlobal.screenH * 0.9f), true);
                QualitySettings.antiAliasing = 0;
            }
            else
            {
                Screen.SetResolution((int)(XGlobal.screenW * 0.5f), (int)(XGlobal.screenH * 0.5f), true);
                QualitySettings.antiAliasing = 4;

            }
            Application.targetFrameRate = 30;
            if (LocalDB.hasFreeAd)
            {
                RiseSdk.Instance.CloseBanner();
            }
            else
            {
                RiseSdk.Instance.ShowBanner(4);
            }
         }
    }

	public static void LoadGameLevel(string levelName)
	{
		if (instance == null)
		{
			Debug.LogError("UILoading is not init");
			return;
		}
		gotoGame = true;
		instance.init();
		instance.gameObject.SetActive(true);
		// Built-in levels load as a normal scene. Packaged levels load through LoadScenes on
		// Android, and on other platforms no load starts for them.
		if (XGameConfigs.instance.matchLevels[XGlobal.curBigLv].subPackage.Length<1)
		{
			instance.StartCoroutine(instance.CoLoadLevel_Garage(levelName));
		}
        else if (Application.platform==RuntimePlatform.Android)
		{
			instance.StartCoroutine(instance.CoLoadLevel(levelName));
		}
	}

	public static void LoadGarageLevel(string levelName, System.Action action = null)
	{
		if (instance == null)
		{
			Debug.LogError("UILoading is not init");
			return;
		}
		gotoGame = false;
		instance.completeAction = action;
		instance.init();
		instance.gameObject.SetActive(true);
		instance.StartCoroutine(instance.CoLoadLevel_Garage(levelName));
	}

	private IEnumerator CoLoadLevel_Garage(string levelName)
	{
		// The tap prompt is hidden for the garage scene, where OnTap does nothing.
		if (levelName == XGlobal.XReadOnly.GARAGE_SCENE_NAME)
		{
			TouchTxt.gameObject.SetActive(false);
		}
		else
		{
			TouchTxt.gameObject.SetActive(true);
		}
		loadingOperation = Application.LoadLevelAsync(levelName);
		// Yielding the AsyncOperation resumes this coroutine once the scene has finished loading.
		yield return loadingOperation;
		LevelisLoaded = true;
	}

	/// <summary>
	/// 加载AssetBundle关卡
	/// </summary>
	private IEnumerator CoLoadLevel(string levelName)
	{

		if (firstLoad)
		{
			firstLoad = false;
			GameObject go = new GameObject("abload", typeof(LoadScenes));
			DontDestroyOnLoad(go);
		}
		yield return StartCoroutine(LoadScenes.Instance.StartLoad(levelName));
		LevelisLoaded = true;
	}


	/// <summary>
	/// Reads XGlobal.curBigLv and curCfgMatch, so those must be set before a loader is called.
	/// Start also calls it, using the default gotoGame of true.
	/// </summary>
	private void init()
    {
		RiseSdk.Instance.CloseBanner();

		loadingComplete = false;
        tapped = false;
        tipsTxt.gameObject.SetActive(true);
        loadCircleTip.SetActive(true);

        var matchLevel = XGameConfigs.instance.matchLevels[XGlobal.curBigLv];

		XGameConfigs.Racer[] racers = XGlobal.instance.curCfgMatch.racers;
		tipsTxt.text = "Tips: " + XGlobal.instance.generateTips();

		if (gotoGame)
		{
			transform.Find("Loading/Title").gameObject.SetActive(true);
			transform.Find("Loading/Player").gameObject.SetActive(true);

			levelTxt.text = matchLevel.name;
			sceneTxt.text = XGlobal.instance.curCfgMatch.showSceneName;

			XGameConfigs.Car curCfg = null;

			int countRacer = 0;
            if (racers != null)
            {
				countRacer = racers.Length;
			}

			Transform player = null;
			// Racer i fills slot i, and slots at or past the racer count are hidden. The first
			// hidden slot is then reused for the player. With 3 racers and 5 slots, slots 0 to 2
			// show opponents, slot 3 shows You, and slot 4 stays hidden.
			for (int i = playerList.Length - 1; i >= 0; i--)
			{
				player = playerList[i];
				if (i < countRacer)
				{
					curCfg = XGameConfigs.instance.cars[racers[i].carIndex];
					player.gameObject.SetActive(true);
					player.Find("Car").GetComponent<Text>().text = curCfg.name;

					// Each load writes a newly generated name into the match config's racer array.
					racers[i].name = XGlobal.instance.generateRacerName();

					player.Find("Name").GetComponent<Text>().text = racers[i].name;
				}
				else
				{
					player.gameObject.SetActive(false);
				}
			}

			//玩家自己
			if (playerList.Length > countRacer)
			{
				player = playerList[countRacer];
				player.gameObject.SetActive(true);
				player.Find("Car").GetComponent<Text>().text = XGameConfigs.instance.cars[LocalDB.curCarIdx].name;
				player.Find("Name").GetComponent<Text>().text = "You";
			}

			// Records this big level and sub level as the last ones played.
			LocalDB.updateLastPlaySubLv(XGlobal.curBigLv, XGlobal.curSubLv);
			LocalDB.updateLastPlayBigLv(XGlobal.curBigLv);
		}
		else
		{
			transform.Find("Loading/Title").gameObject.SetActive(false);
			transform.Find("Loading/Player").gameObject.SetActive(false);
		}
    }

    


}
