using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily tasks and achievements.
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

    public ScrollRect achieveScroll;
    /// <summary>
    /// Height of one row of the achievement list.
    /// </summary>
    public float itemHeight = 100;

    /// <summary>
    /// Moves the achievement list so the first unclaimed reward's row is at the top.
    /// </summary>
    public void scrollToRewardItem()
    {
        if (XGlobal.firstAchieveRewardNoGettedIdx >= 0)
        {
            Vector2 pos = achieveScroll.content.anchoredPosition;
            pos.y = XGlobal.firstAchieveRewardNoGettedIdx * itemHeight;
            achieveScroll.content.anchoredPosition = pos;
        }
    }
}
