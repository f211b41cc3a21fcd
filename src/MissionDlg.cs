/*
 * Rebuilds both lists on every show: one row for each daily task listed in XGlobal's taskIdxes,
 * and one for each achievement in config order. Each row's Claim button carries the mission's
 * config index. commonClick reads that index back, together with which list the button sits in, to
 * pay gold and mark the reward claimed in LocalDB.
 */
using UnityEngine;
using UnityEngine.UI;
using XUtils;

/// <summary>
/// Daily tasks and achievements, a row each with its reward.
/// </summary>
public class MissionDlg : BasePopupUI
{
    /// <summary>
    /// The names are part of the LocalDB mission keys.
    /// </summary>
    public enum ContentType
    {
        Task,
        Achieve,
    }

    public ScrollRect taskScroll;
    public ScrollRect achieveScroll;
    public GameObject missionItem;

    public override void show(System.Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        // Old rows are destroyed first, or each show would add another copy.
        Tools.DestroyChildren(taskScroll.content);
        Tools.DestroyChildren(achieveScroll.content);
        int[] taskIdxes = XGlobal.instance.taskIdxes;
        for (int i = 0, len = taskIdxes.Length; i < len; i++)
        {
            // The row gets the config index taskIdxes[i], not its position i, because a claim
            // looks up dailyTasks by that index.
            addItem(taskScroll.content, ContentType.Task, XGameConfigs.instance.dailyTasks[taskIdxes[i]], taskIdxes[i]);
        }
        for (int i = 0, len = XGameConfigs.instance.achievements.Length; i < len; i++)
        {
            addItem(achieveScroll.content, ContentType.Achieve, XGameConfigs.instance.achievements[i], i);
        }
    }

    void addItem(Transform content, ContentType type, XGameConfigs.MissionSet mission, int idx)
    {
        Transform item = Tools.instantiateUI(missionItem, content).transform;
        int progress = LocalDB.getMissionProgress(mission.type, type, idx);
        item.Find("Name").GetComponent<Text>().text = mission.missionName;
        item.Find("Progress").GetComponent<Text>().text = progress + "/" + mission.completeNum;
        GameObject claim = item.Find("Claim").gameObject;
        claim.GetComponent<UIDataCart>().bindData.intValue = idx;
        // For example, progress 5 of 5 with the reward not yet taken shows Claim. Progress 4 of 5,
        // or a reward already taken, hides it.
        claim.SetActive(progress >= mission.completeNum && !LocalDB.isMissionRewardGetted(mission.type, type, idx));
    }

    public void commonClick(GameObject btn)
    {
        switch (btn.name)
        {
            case "Claim":
                {
                    int idx = btn.GetComponent<UIDataCart>().bindData.intValue;
                    ContentType type = ContentType.Achieve;
                    XGameConfigs.MissionSet mission = XGameConfigs.instance.achievements[idx];
                    // Claim sits under its row, and the row sits under a list's content, so the
                    // grandparent tells which list it is in. Anything outside the task list counts
                    // as an achievement.
                    if (btn.transform.parent.parent == taskScroll.content)
                    {
                        type = ContentType.Task;
                        mission = XGameConfigs.instance.dailyTasks[idx];
                    }
                    float vipRate = 0;
                    // A negative vipLv means no VIP bonus. For example, rewardGold 99 with a rate
                    // of 0.25 pays (int)123.75 = 123 gold.
                    if (LocalDB.vipLv >= 0)
                    {
                        XGlobal.VipSet vip = XGlobal.instance.vipSet[LocalDB.vipLv];
                        vipRate = type == ContentType.Task ? vip.taskReward : vip.achievementReward;
                    }
                    LocalDB.updateGold((int)(mission.rewardGold * (1 + vipRate)));
                    MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);
                    LocalDB.updateMissionRewardGetted(mission.type, type, idx, true);
                    btn.SetActive(false);
                }
                break;
        }
    }

    public void scrollToRewardItem()
    {
        if (XGlobal.firstAchieveRewardNoGettedIdx >= 0)
        {
            Vector2 pos = achieveScroll.content.anchoredPosition;
            // Moves the content up by that many rows of the prefab's height; for example, index 3
            // with a height of 120 gives y 360.
            pos.y = XGlobal.firstAchieveRewardNoGettedIdx * ((RectTransform)missionItem.transform).sizeDelta.y;
            achieveScroll.content.anchoredPosition = pos;
        }
    }
}
