/*
 * Builds a popup that lists downloadable car and level packages in two panels, with every row
 * cloned from one template item. Awake runs initItems once. It creates a row for each car flagged
 * IsabCar, up to cars.Count minus DefaultCarNum, and a row for each match level after level 0.
 * Each row's IsLoaded comes from RiseSdk.HasApp, and SetOrderHotNum then re-sorts the row data by
 * HotNum and renumbers it. show turns both tab toggles on and refreshes every row, hide switches
 * both panels off and saves LocalDB, and the tab handlers choose which panel the shared ScrollRect
 * scrolls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ABTopDownloadsDlg: BasePopupUI
{
    public enum ContentType
    {
        ABcar,
        ABLevel,
        None,
    }
    public ScrollRect scroll;
    
    public RectTransform ablevelPanel;
    public RectTransform abcarPanel;
    public ABDownloadsItem originItem;

    public Toggle ablevelBtn;
    public Toggle abcarBtn;

    /// <summary>
    /// Number of cars subtracted from the configured car count to size the car list; for example,
    /// 20 configured cars give 20 - 14 = 6 car rows.
    /// </summary>
    private int DefaultCarNum = 14;//默认14辆车
    /// <summary>
    /// Rows in creation order; sorting later swaps their abRes data between rows, not the rows
    /// themselves.
    /// </summary>
    private List<ABDownloadsItem> ablevelItems = new List<ABDownloadsItem>();
    private List<ABDownloadsItem> abcarItems = new List<ABDownloadsItem>();

    void Awake()
    {
        initItems();
    }

    public override void show(System.Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        abcarBtn.isOn = true;
        ablevelBtn.isOn = true;
		// Every row in both lists has updateState called on each open, not only when it is
		// created.
		for (int i = ablevelItems.Count - 1; i >= 0; --i)
        {
            ablevelItems[i].updateState();
        }
        for (int i = abcarItems.Count - 1; i >= 0; --i)
        {
            abcarItems[i].updateState();
        }
    }

    public override void ShowAnimationEnd()
    {
        base.ShowAnimationEnd();
    }
    public override void hide(System.Action hideCompleteEvent = null)
    {
        base.hide(hideCompleteEvent);
        // Both panels are deactivated on hide, so neither stays active while the popup is closed.
        onABLevelTab(false);
        onABcarTab(false);
        LocalDB.save();
    }

    public override void HideAnimationEnd()
    {
        base.HideAnimationEnd();
    }
    void initItems()
    {
        // Level 0 is left out of the level list, so for example 5 match levels give 4 level rows.
        int abcarNum = XGameConfigs.instance.cars.Count- DefaultCarNum;
        int abLevelNum = XGameConfigs.instance.matchLevels.Count - 1;
        XGameConfigs.ABDownLoadInfo[] presents = null;
        // The template is switched on while cloning so each copy starts active, then switched off
        // after the loop so the template itself stays hidden.
        originItem.gameObject.SetActive(true);
        // Pass 0 fills the car panel and pass 1 fills the level panel; the presents array is only
        // used for its Length as the row count.
        for (int i=0; i < 2; i++)
        {
            ContentType type = ContentType.None;
            if (i == 0)
            {
                type = ContentType.ABcar;
                presents = new XGameConfigs.ABDownLoadInfo[abcarNum];
                // Holds indexes into XGameConfigs.cars of the IsabCar cars, in config order; it is
                // read by position j, so it must hold at least abcarNum entries.
                List<int> abcarIdxes =GetABcarIndex();
                for (int j = 0, n = presents.Length; j < n; j++)
                {
                    // CreateItem appends to abcarItems, so abcarItems[j] is the item just created
                    // only when the list started empty.
                    CreateItem(type, abcarPanel);
                    abcarItems[j].abRes.abName = XGameConfigs.instance.cars[abcarIdxes[j]].name;
                    abcarItems[j].abRes.HotNum = XGameConfigs.instance.cars[abcarIdxes[j]].HotNum;
                    abcarItems[j].abRes.type = XGameConfigs.ABType.abcar;
                    abcarItems[j].abRes.IsLoaded = RiseSdk.Instance.HasApp(XGameConfigs.instance.cars[abcarIdxes[j]].otherpkgName);
                    // index starts as the 1-based creation position and is overwritten once
                    // SetOrderHotNum sorts the rows.
                    abcarItems[j].abRes.index = j + 1;
                    abcarItems[j].abRes.subpkgName = XGameConfigs.instance.cars[abcarIdxes[j]].otherpkgName;
                }
            }
            else
            {
                type = ContentType.ABLevel;
                presents = new XGameConfigs.ABDownLoadInfo[abLevelNum];
                for (int j = 0, n = presents.Length; j < n; j++)
                {
                    CreateItem(type, ablevelPanel);
                    // Levels are read from j + 1 so that match level 0 is skipped; for example,
                    // row 0 shows matchLevels[1].
                    ablevelItems[j].abRes.abName = XGameConfigs.instance.matchLevels[j + 1].name;
                    ablevelItems[j].abRes.HotNum = XGameConfigs.instance.matchLevels[j + 1].HotNum;
                    ablevelItems[j].abRes.type = XGameConfigs.ABType.ablevel;
                    ablevelItems[j].abRes.IsLoaded = RiseSdk.Instance.HasApp(XGameConfigs.instance.matchLevels[j + 1].subPackage);
                    ablevelItems[j].abRes.index = j + 1;
                    ablevelItems[j].abRes.subpkgName = XGameConfigs.instance.matchLevels[j + 1].subPackage;
                }
            }
        }
        originItem.gameObject.SetActive(false);
        // Sorting runs only after both lists are complete, because it reorders whole lists.
        SetOrderHotNum();
    }
    /// <summary>
    /// Clones the template under the given panel and resets its scale, rotation and local z so the
    /// row lies flat in the layout. Any type other than ABcar is added to the level list.
    /// </summary>
    void CreateItem(ContentType type,Transform parent)
    {
        ABDownloadsItem item = Instantiate(originItem);
        item.transform.SetParent(parent);
        item.transform.localScale = Vector3.one;
        item.transform.localRotation = Quaternion.identity;
        Vector3 itemPos = item.transform.localPosition;
        itemPos.z = 0;
        item.transform.localPosition = itemPos;
        if (type != ContentType.ABcar)
        {
            ablevelItems.Add(item);
        }
        else
        {
            abcarItems.Add(item);
        }
    }
    /// <summary>
    /// Scans the cars in order and collects IsabCar indexes, returning as soon as abcarNum have
    /// been found. If the scan ends with fewer than that, it returns null instead of a partial
    /// list.
    /// </summary>
    List<int> GetABcarIndex()
    {
        List<int> abcar = new List<int>();
        int abcarNum = XGameConfigs.instance.cars.Count - DefaultCarNum;
        for (int i = 0; i < XGameConfigs.instance.cars.Count; ++i)
        {
            if (XGameConfigs.instance.cars[i].IsabCar == true)
            {
                abcar.Add(i);
            }
            if (abcar.Count == abcarNum)
            {
                return abcar;
            }
        }
        return null;
    }
    /// <summary>
    /// Turning a tab on also makes its panel the ScrollRect content; turning it off only hides the
    /// panel and leaves the content reference unchanged.
    /// </summary>
    public void onABLevelTab(bool state)
    {
        ablevelPanel.gameObject.SetActive(state);
        if(state)
            scroll.content = ablevelPanel;
    }
    public void onABcarTab(bool state)
    {
        abcarPanel.gameObject.SetActive(state);
        if (state)
            scroll.content = abcarPanel;
    }

    /// <summary>
    /// Sorts by HotNum in descending order: each position i is swapped with any later row that has
    /// a higher HotNum. For example, [3,7,5] becomes [7,3,5] and then [7,5,3], and the rows are
    /// renumbered 1, 2, 3. Only abRes moves, so the row objects keep their order in the panel.
    /// </summary>
    void SetOrderHotNum()
    {
        if (ablevelItems.Count > 1)
        {
            for (int i = 0; i < ablevelItems.Count; i++)
            {
                for (int j = i + 1; j < ablevelItems.Count; j++)
                {
                    if (ablevelItems[i].abRes.HotNum < ablevelItems[j].abRes.HotNum)
                    {
                        XGameConfigs.ABDownLoadInfo abRes = ablevelItems[i].abRes;
                        ablevelItems[i].abRes = ablevelItems[j].abRes;
                        ablevelItems[j].abRes = abRes;
                    }
                }
            }
            for (int i = 0; i < ablevelItems.Count; i++)
            {
                ablevelItems[i].abRes.index = i + 1;
            }
        }
        if (abcarItems.Count > 1)
        {
            for (int i = 0; i < abcarItems.Count; i++)
            {
                for (int j = i + 1; j < abcarItems.Count; j++)
                {
                    if (abcarItems[i].abRes.HotNum < abcarItems[j].abRes.HotNum)
                    {
                        XGameConfigs.ABDownLoadInfo abRes = abcarItems[i].abRes;
                        abcarItems[i].abRes = abcarItems[j].abRes;
                        abcarItems[j].abRes = abRes;
                    }
                }
            }
        }
        // Car rows are renumbered even when there is only one; a single row simply keeps index 1.
        for (int i = 0; i < abcarItems.Count; i++)
        {
            abcarItems[i].abRes.index = i + 1;
        }
    }
}
