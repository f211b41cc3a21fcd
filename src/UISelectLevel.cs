/*
 * Sets up the level-select screen once in Start. It activates at most eight of the level item
 * children under "Panel/Panel" and gives each its index. When nine or more match levels are
 * configured, it hands the items to a GridAndLoop component, which recycles them and reassigns
 * their indexes through UpdateItem. Clicking an unlocked level stores it as the current big level
 * and opens the match-select screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISelectLevel : BaseUI
{
	public ScrollRect levelItemScrollView;
	public RectTransform levelItemRoot;
    public List<Transform> levelItems;

	private void Start()
	{
		initItems();
		fixItemsPos();
		enabled = false;
	}

	public override void show (Action showCompleteEvent=null)
	{
		base.show (showCompleteEvent);
	}

	public override void hide (Action hideCompleteEvent = null)
	{
		base.hide (hideCompleteEvent);
	}

	private void initItems()
    {
        List<XGameConfigs.MatchLevel> loadMatchLevels = XGameConfigs.instance.matchLevels;
        UILevelItem item = null;
        for (int i = 0, j = loadMatchLevels.Count; i < j; i++)
        {
        	// Indexes 0 to 7 are the only ones processed. For example, with 12 configured levels
        	// only LevelItem0 to LevelItem7 are activated, so the prefab must contain those
        	// children.
        	if(i > 7){
        		return;
        	}
            string xPath = "Panel/Panel/LevelItem" + i.ToString();
            transform.Find(xPath).gameObject.SetActive(true);
            item = transform.Find(xPath).GetComponent<UILevelItem>();
            item.setIdx(i);
        }
	}

	public void fixItemsPos()
    {
        string xPath = "Panel/Panel";
        int count = XGameConfigs.instance.matchLevels.Count;
        // Eight or fewer levels fit in the static items, so a count of 8 returns here without
        // enabling the looping grid.
        if (count < 9)
        {
            return;
        }
        transform.Find(xPath).GetComponent<GridAndLoop>().maxIndex = count;
        transform.Find(xPath).GetComponent<GridAndLoop>().enabled = true;
        transform.Find(xPath).GetComponent<GridAndLoop>().onInitializeItem += UpdateItem;
    }

    private void UpdateItem(GameObject item, int index, int realIndex)
    {
        item.GetComponent<UILevelItem>().setIdx(realIndex);
    }

    public void onClickLevelBtn(int levelId){
    	if(LocalDB.isBigLevelUnlocked(levelId)){
    		XGlobal.curBigLv = levelId;
	    	// The message is sent from the hide completion callback, so the match screen appears
	    	// only after this screen has finished hiding.
	    	hide(() => { MsgFacade.sendMsg(MsgFacade.MsgType.ShowSelectMatch, null, null); });
    	}
    }

    public override void HideAnimationEnd()
    {
        base.HideAnimationEnd();
    }
}
