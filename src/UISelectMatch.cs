/*
 * Shows the matches of the level held in XGlobal.curBigLv. show and the left and right page
 * buttons call resetItems, which rebuilds one toggle item per configured match and either hides
 * the unlock panel or fills in its star and price requirements. Choosing a toggle runs
 * OnSelectChanged, which records curSubLv and fills the picture, field name, best time, car limit
 * and mode text, enabling the race button only for unlocked matches. A tweening flag, set by
 * resetItems and cleared 0.2 s later, makes the page buttons ignore clicks in between. onUnlock
 * spends gold or diamonds to unlock the level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XUtils;

public class UISelectMatch : BaseUI
{
	public ScrollRect uiMatchListScrollView;
	public RectTransform uiMatchItemRoot;
	public Text uiLevelName;
	public RawImage uiPicture;
	public Text uiFieldName;
	public Text modeInfo;
	public Text bestTime;
	public Text limitCarInfo;
	public Image[] pageIcons;

	[NonSerialized]
	public int matchIndex;

	private ToggleGroup matchListToggleGroup;
	private UIMatchListItem selectedItem;
	private Transform unlockPanel;
	private Animator panelAnim;
	private bool tweening = false;

	private void Awake()
	{
		matchListToggleGroup = uiMatchItemRoot.GetComponent<ToggleGroup> ();
		// The race button gets its own copy of its material, so the shader swaps in resetItems and
		// OnSelectChanged change only this button's material and not the one it was sharing.
		var shareMaterial = transform.Find ("Panel/Btn-RaceNow").GetComponent<Image> ().material;
		transform.Find ("Panel/Btn-RaceNow").GetComponent<Image> ().material = Instantiate (shareMaterial);
	}

	public override void show (Action showCompleteEvent = null)
	{
		base.show (showCompleteEvent);
		if (uiMatchListScrollView == null || uiMatchListScrollView.IsDestroyed ())
			return;

		// The listener is removed before it is added so that repeated show calls never register
		// OnScroll twice.
		uiMatchListScrollView.onValueChanged.RemoveListener (OnScroll);
		uiMatchListScrollView.onValueChanged.AddListener (OnScroll);

		// Both lookups happen on the first show. resetItems uses them, so show must run before the
		// page buttons or onUnlock are used.
		if (null == unlockPanel) {
			unlockPanel = trans.Find ("Unlock");
			panelAnim = trans.Find ("Panel").GetComponent<Animator> ();
		}

		tweening = false;

		resetItems ();

		if (XGlobal.curBigLv == 0) {
			Texture texture = Resources.Load ("RaceFieldTextures/CHINA") as Texture;
			uiPicture.texture = texture;
		} else {
			// Other levels download their background, and the current picture is kept when the
			// download returns no texture.
			AsyncImageDownload.Instance.downloadImage (XGameConfigs.instance.matchLevels [XGlobal.curBigLv].matchBgUrl, (string filePath, Texture texture) => {
				if (texture != null) {
					uiPicture.texture = texture;
				}
			}, 128, 128);
		}
	}

	public override void hide (Action hideCompleteEvent = null)
	{
		base.hide (hideCompleteEvent);

		if (uiMatchListScrollView == null || uiMatchListScrollView.IsDestroyed ())
			return;

		uiMatchListScrollView.onValueChanged.RemoveListener (OnScroll);
	}

	private void OnScroll(Vector2 contentPosition)
	{
	}

	private void OnSelectChanged(bool select)
	{
		if (select) {
			// The first active toggle in the group is taken as the new selection. If none is
			// active while select is true, an exception is thrown.
			var iter = matchListToggleGroup.ActiveToggles ().GetEnumerator ();
			if (!iter.MoveNext ()) {
				throw new InvalidProgramException ();
			}
			var curToggle = iter.Current;
			var curItem = curToggle.GetComponent<UIMatchListItem> ();
			// Repeated events for the item that is already selected are ignored. Events with
			// select false, from the toggle being switched off, never get here.
			if (selectedItem != curItem) {
				matchIndex = curItem.index;
				XGlobal.curSubLv = matchIndex;
				XGameConfigs.Match cfgMatch = XGameConfigs.instance.matchLevels [XGlobal.curBigLv].matches [matchIndex];
				Texture subLvTex = XGameConfigs.instance.matchLevels [XGlobal.curBigLv].matchBgTexture;
				// An empty URL falls back to the texture stored in the config. Otherwise the image
				// is downloaded at 507x260.
				if (XGameConfigs.instance.matchLevels [XGlobal.curBigLv].matchBgUrl.Length < 1) {
					uiPicture.texture = subLvTex;
				} else {
					AsyncImageDownload.Instance.downloadImage (XGameConfigs.instance.matchLevels [XGlobal.curBigLv].matchBgUrl, (string filePath, Texture texture) => {
						if (texture != null) {
							uiPicture.texture = texture;
						}
					}, 507, 260);
				}

				uiFieldName.text = cfgMatch.showSceneName;
				UIFadeImage fadeImage = uiPicture.GetComponent<UIFadeImage> ();
				if (!fadeImage.enabled)
					fadeImage.enabled = true;
				else
					fadeImage.Play ();
				curItem.Selected = true;
				if (selectedItem != null) {
					selectedItem.Selected = false;
				}
				selectedItem = curItem;

				var btnRaceNow = transform.Find ("Panel/Btn-RaceNow");
				btnRaceNow.GetComponent<Animator> ().Play (0);
				// Only unlocked matches can be raced, and the grey shader marks a locked match.
				btnRaceNow.GetComponent<Button> ().interactable = curItem.unlockedState;
				if (curItem.unlockedState) {
					btnRaceNow.GetComponent<Image> ().material.shader = Shader.Find ("UI/Default");
				} else {
					btnRaceNow.GetComponent<Image> ().material.shader = Shader.Find ("UI/Default Grey");
				}
				// The stored best time is multiplied by 1000 and truncated to int before
				// formatting, so 83.5 becomes 83500.
				bestTime.text = Tools.convertToMinuteTime ((int)(LocalDB.getLevelBestTime (XGlobal.curBigLv, XGlobal.curSubLv) * 1000f));
				limitCarInfo.text = "Any Car";
				// A specific car index of zero or more takes precedence over a car range, and
				// CarRange.None keeps "Any Car".
				if (cfgMatch.needCarIdx >= 0) {
					limitCarInfo.text = "Only \"" + XGameConfigs.instance.cars [cfgMatch.needCarIdx].name + "\"";
				} else if (cfgMatch.needCarRange != XGameConfigs.CarRange.None) {
					string range = null;
					switch (cfgMatch.needCarRange) {
					case XGameConfigs.CarRange.S:
						range = "S";
						break;
					case XGameConfigs.CarRange.A:
						range = "A";
						break;
					case XGameConfigs.CarRange.B:
						range = "B";
						break;
					case XGameConfigs.CarRange.C:
						range = "C";
						break;
					case XGameConfigs.CarRange.D:
						range = "D";
						break;
					}
					limitCarInfo.text = "Only \"" + range + "\" Level Car";
				}
				// The mode text is updated only when the match type is a valid index into
				// matchModeInfo. Otherwise the previous text stays.
				if (((int)cfgMatch.type) < XGlobal.instance.matchModeInfo.Length) {
					modeInfo.text = XGlobal.instance.matchModeInfo[(int)cfgMatch.type];
				}
			}
		}
	}

	public override void HideAnimationEnd()
	{
		base.HideAnimationEnd();
	}

	private void resetItems()
	{
		tweening = true;
		
		// Deactivating and reactivating the panel restarts its Animator before the State parameter
		// is set.
		panelAnim.gameObject.SetActive (false);
		panelAnim.gameObject.SetActive (true);
		panelAnim.SetInteger ("State", 1);

		// The race button stays disabled and grey until a selection in OnSelectChanged enables it.
		trans.Find ("Panel/Btn-RaceNow").GetComponent<Button> ().interactable = false;
		trans.Find ("Panel/Btn-RaceNow").GetComponent<Image> ().material.shader = Shader.Find ("UI/Default Grey");

		Tools.DestroyChildren (uiMatchItemRoot);
		XGameConfigs.MatchLevel cfgMatches = XGameConfigs.instance.matchLevels [XGlobal.curBigLv];
		// The maximum is three stars per match, so a level with 5 matches shows "earned/15".
		trans.Find("Title/BG/Lab-StarCount").GetComponent<Text>().text = LocalDB.getBigLevelStar(XGlobal.curBigLv) + "/" + (cfgMatches.matches.Length * 3);
		uiLevelName.text = cfgMatches.name;
		bool bigLvUnlocked = LocalDB.isBigLevelUnlocked (XGlobal.curBigLv);
		bool bigLvForceUnlocked = LocalDB.isBigLevelForceUnlocked (XGlobal.curBigLv);
		var lastPlaySubLv = LocalDB.lastPlaySubLv;
		var lastPlayBigLv = LocalDB.lastPlayBigLv;
		XGameConfigs.Match cfgMatch = null;
		UIMatchListItem uiMatchItem = null;
		for (int i = 0, j = cfgMatches.matches.Length; i < j; i++) {
			cfgMatch = cfgMatches.matches [i];
			uiMatchItem = Tools.instantiateUI (XGamePrefabs.instance.uiMatchListItem, uiMatchItemRoot).GetComponent<UIMatchListItem> ();
			uiMatchItem.matchType.text = XGameConfigs.GetMatchTypeName (cfgMatch.type);

			uiMatchItem.fieldName.text = cfgMatch.showSceneName;
			uiMatchItem.toggle.group = matchListToggleGroup;
			uiMatchItem.toggle.onValueChanged.AddListener (OnSelectChanged);
			uiMatchItem.index = i;
			// A match counts as unlocked if its level was force-unlocked, or if the level is
			// unlocked and the total stars reach unlockStarNum. For example, 10 stars against a
			// requirement of 12 leaves it locked.
			uiMatchItem.updateUnlockedState (bigLvForceUnlocked || (bigLvUnlocked && (LocalDB.totalStar >= cfgMatch.unlockStarNum)), cfgMatch.unlockStarNum);

			// The last played sub-level is matched against the level number joined with the index,
			// so level 2, index 3 compares with "23". Switching that toggle on runs
			// OnSelectChanged.
			if(XGlobal.curBigLv == lastPlayBigLv && (XGlobal.curBigLv + "" + i).Equals(lastPlaySubLv)){
				uiMatchItem.toggle.isOn = true;
			}
		}
			
		//Dot
		for(int i = pageIcons.Length - 1; i >= 0; --i){
			// The dot for the current big level turns green and all other dots turn white.
			if(i == XGlobal.curBigLv){
				pageIcons [i].color = Color.green;
			}else{
				pageIcons [i].color = Color.white;
			}
		}

		if(bigLvUnlocked){
			unlockPanel.gameObject.SetActive (false);

			// After 0.15 s the list scrolls the last played item near the top. The offset is
			// (index minus 1.5), clamped at 0, times the height per item. For example, a height of
			// 600 with 6 matches and index 4 gives 2.5 × 100 = 250.
			DelayInvoke.delayDo (() => {
				if(XGlobal.curBigLv == lastPlayBigLv && selectedItem != null){
					float y = selectedItem.index - 1.5F;
					if(y < 0F){
						y = 0F;
					}
					uiMatchItemRoot.anchoredPosition = new Vector2(uiMatchItemRoot.anchoredPosition.x, uiMatchItemRoot.rect.height / cfgMatches.matches.Length * y);
				}
			}, 0.15F);
		}else{
			// For a locked level the list returns to the top, and the panel shows total stars
			// against the level's requirement and the price truncated to an int.
			uiMatchItemRoot.anchoredPosition = new Vector2(uiMatchItemRoot.anchoredPosition.x, 0);

			unlockPanel.gameObject.SetActive (true);
			unlockPanel.Find ("BG/StarNum").GetComponent<Text>().text = LocalDB.totalStar + "/" + cfgMatches.unlockStarNum;			
			unlockPanel.Find ("BG/MoneyNum").GetComponent<Text>().text = ((int) cfgMatches.unlockPrice.price) + "";
		}

		DelayInvoke.delayDo (() => { tweening = false; }, 0.2f);
	}	

	public void onLeftBtn()
	{
		if(tweening){
			return;
		}
		// Paging wraps around, so moving left from 0 goes to the last level and onRightBtn moves
		// from the last level back to 0.
		if(XGlobal.curBigLv - 1 < 0){
			XGlobal.curBigLv = XGameConfigs.instance.matchLevels.Count - 1;
		}else{
			XGlobal.curBigLv--;
		}
		resetItems ();
	}

	public void onRightBtn()
	{
		if(tweening){
			return;
		}
		if(XGlobal.curBigLv + 1 > XGameConfigs.instance.matchLevels.Count - 1){
			XGlobal.curBigLv = 0;
		}else{
			XGlobal.curBigLv++;
		}
		resetItems ();
	}

	public void onClose()
	{
		unlockPanel.gameObject.SetActive (false);
	}
	public void onUnlock()
	{
		XGameConfigs.MatchLevel cfgMatches = XGameConfigs.instance.matchLevels [XGlobal.curBigLv];
		bool unlockResult = false;
		// The price is deducted only when the balance covers it. The Money case leaves
		// unlockResult false, so it opens the shop dialog.
		switch (cfgMatches.unlockPrice.priceType) {
		case XGameConfigs.PriceType.Gold:
			if (LocalDB.gold >= (int)cfgMatches.unlockPrice.price) {
				unlockResult = true;
				LocalDB.updateGold (-(int)cfgMatches.unlockPrice.price);
			}
			break;
		case XGameConfigs.PriceType.Diamond:
			if (LocalDB.diamond >= (int)cfgMatches.unlockPrice.price) {
				unlockResult = true;
				LocalDB.updateDiamond (-(int)cfgMatches.unlockPrice.price);
			}
			break;
		case XGameConfigs.PriceType.Money:
			break;
		}
		if (unlockResult) {
			LocalDB.updateBigLevelUnlocked (XGlobal.curBigLv, true);
			// The force-unlock flag makes every match of the level unlocked in resetItems,
			// regardless of stars.
			LocalDB.updateBigLevelForceUnlocked (XGlobal.curBigLv, true);
			resetItems ();
			MsgFacade.sendMsg (MsgFacade.MsgType.UpdateNums, null, null);
		}else{
			MsgFacade.sendMsg (MsgFacade.MsgType.ShowShopDlg, null, null);
		}
	}

}
