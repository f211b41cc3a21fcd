/*
 * Drives one entry in the level list, and the entry's state depends on whether its level config
 * names a separate app package. checkLevelState sets unLocked and unDownload from that package,
 * from whether the app is installed, and from saved local flags. checkUpdateNewVersion then
 * decides which of the Update and LoadingRes children to show. updateState runs both checks and
 * then refreshes the stars, the hot icon, the name and the background. setIdx and regaining app
 * focus both rerun updateState, so an install made outside the game is picked up on return.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelItem : MonoBehaviour
{
    public RawImage sceneBg;
    public Text sceneName;

	public Transform unDownloadTrans;

    private int idx;
	private Transform trans;
	private bool unLocked;
	private bool unUpdate;
	private bool unUpdateDownload;
	/// <summary>
	/// Starts true, so the item counts as not downloaded until checkLevelState runs.
	/// </summary>
	private bool unDownload = true;

	private void Awake()
	{
        enabled = false;
		// Replaces the sceneBg set in the Inspector with the RawImage on this object.
		sceneBg = GetComponent<RawImage>();
	}

	/// <summary>
	/// If setIdx has not run yet, idx is 0, so this refresh uses the first level's config.
	/// </summary>
	private void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			updateState();
		}
	}

	public void onClick()
	{
		if (unLocked)
		{
			XGlobal.curBigLv = idx;
			MsgFacade.sendMsg(MsgFacade.MsgType.ShowSelectMatch, null);
		}
		else if (unDownload)
		{
			// The store URL joins the package, its refer string, and a referrer built from two SDK
			// config values.
			string source = RiseSdk.Instance.GetConfig(1);
			string campaign = RiseSdk.Instance.GetConfig(10);
			string url = XGameConfigs.instance.matchLevels[idx].subPackage + XGameConfigs.instance.matchLevels[idx].subRefer + "&referrer=utm_source%3DFrom_" + source + "_" + campaign;
			RiseSdk.Instance.GetApp(url);
		}
		else
		{
			RiseSdk.Instance.LaunchApp(XGameConfigs.instance.matchLevels[idx].subPackage);
		}
	}

    public int getIdx()
    {
        return idx;
    }

    public void setIdx(int id)
    {
        idx = id;
        updateState();
    }

    private void updateState()
    {
		trans = transform;
		checkLevelState();

		// Saves the computed unlock state for this level index on every refresh.
		LocalDB.updateBigLevelUnlocked(idx, unLocked);

        XGameConfigs.MatchLevel lvCfg = XGameConfigs.instance.matchLevels[idx];
        // Shows earned stars out of three per match, so a level with 5 matches reads like 7/15.
        trans.Find("AllStar/Text").GetComponent<Text>().text = LocalDB.getBigLevelStar(idx) + "/" + (lvCfg.matches.Length * 3);
        // The unlock-star hint appears only for a level that is downloaded but still locked.
        trans.Find("UnlockStar").gameObject.SetActive(!unLocked && !unDownload);

		unDownloadTrans.gameObject.SetActive(unDownload);

		trans.Find("Update").gameObject.SetActive(unUpdateDownload);
		trans.Find("LoadingRes").gameObject.SetActive(unUpdate);

		// The hot threshold is the second level's HotNum, or 1000 when there is only one level. A
		// level at or above the threshold gets the hot icon, which means the second level always
		// does.
		int hotNum = 1000;
		if (XGameConfigs.instance.matchLevels.Count > 1)
		{
			hotNum = XGameConfigs.instance.matchLevels[1].HotNum;
		}
		if (lvCfg.HotNum >= hotNum)
		{
			trans.Find("Icon_Hot").gameObject.SetActive(true);
		}
		else
		{
			trans.Find("Icon_Hot").gameObject.SetActive(false);
		}

		sceneName.text = lvCfg.name;
        // An empty sceneBgUrl uses the bundled texture. Otherwise the image downloads
        // asynchronously, and a null result leaves the current texture in place.
        if (lvCfg.sceneBgUrl.Length < 1)
        {
            sceneBg.texture = lvCfg.sceneBgTexture;
		}
        else
        {
            AsyncImageDownload.Instance.downloadImage(lvCfg.sceneBgUrl, (filePath, texture) =>
			{
				if (texture != null)
				{
					sceneBg.texture = texture;
				}
			}, 160, 310);
		}
    }

	/// <summary>
	/// There are three cases. With no subPackage, the level is built in and unlocked. With the app
	/// installed, it is downloaded, and it is unlocked only if a local asset file or a saved level
	/// flag exists. With the app not installed, such a file or flag makes it both downloaded and
	/// unlocked.
	/// </summary>
	private void checkLevelState()
	{
		unLocked = false;
		unDownload = true;
		XGameConfigs.MatchLevel lvCfg = XGameConfigs.instance.matchLevels[idx];
		if (lvCfg.subPackage.Length < 1)
		{
			unLocked = true;
			unDownload = false;
		}
		else if (RiseSdk.Instance.HasApp(lvCfg.subPackage))
		{
			unDownload = false;
			if (LocalDB.IsAbfileExit(idx) || LocalDB.getCurLevelstate(idx))
			{
				unLocked = true;
			}
		}
		else
		{
			if (LocalDB.IsAbfileExit(idx) || LocalDB.getCurLevelstate(idx))
			{
				unDownload = false;
				unLocked = true;
			}
		}
		checkUpdateNewVersion();
	}

	private void checkUpdateNewVersion()
	{
		XGameConfigs.MatchLevel lvCfg = XGameConfigs.instance.matchLevels[idx];
		// Built-in levels return before the reset, so unUpdate and unUpdateDownload keep their
		// earlier values, which start false.
		if (lvCfg.subPackage.Length<1)
		{
			return;
		}


		unUpdate = false;
		unUpdateDownload = false;
		string newVersion = lvCfg.matchLevelVersion;
		string currentVersion = LocalDB.GetLevelVersion(idx);

		// When the stored version is "0", the config version is saved and both badges stay off.
		if (currentVersion == "0")
		{
			LocalDB.UpDateLevelVersion(idx, newVersion);
			return;
		}

		if (unDownload)
		{
			return;
		}

		if (!unLocked)
		{
			return;
		}

		// The order of the checks matters. A version mismatch asks for a download. An installed
		// app replaces that with LoadingRes, unless the app reports a different version. A local
		// asset file at the new version clears both badges and records the version.
		if (currentVersion != newVersion)
		{
			unUpdateDownload = true;
		}

		if (RiseSdk.Instance.HasApp(lvCfg.subPackage))
		{
			unUpdate = true;
			unUpdateDownload = false;
			if (RiseSdk.Instance.GetConfig(lvCfg.subPackage, 9)!=newVersion)
			{
				unUpdate = false;
				unUpdateDownload = true;
			}
		}

		if (LocalDB.IsAbfileNewVersionExit(idx, newVersion))
		{
			unUpdate = false;
			unUpdateDownload = false;
			LocalDB.UpDateLevelVersion(idx, newVersion);
		}
	}

	/// <summary>
	/// Builds the same store URL as the not-downloaded branch of onClick.
	/// </summary>
	public void onClickUpDateVersion()
	{
		string source = RiseSdk.Instance.GetConfig(1);
		string campaign = RiseSdk.Instance.GetConfig(10);
		string url = XGameConfigs.instance.matchLevels[idx].subPackage + XGameConfigs.instance.matchLevels[idx].subRefer + "&referrer=utm_source%3DFrom_" + source + "_" + campaign;
		RiseSdk.Instance.GetApp(url);
	}

	public void onClickOpenNewVersion()
	{
		RiseSdk.Instance.LaunchApp(XGameConfigs.instance.matchLevels[idx].subPackage);
	}
}
