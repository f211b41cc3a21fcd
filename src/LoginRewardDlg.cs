using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily login rewards; the last entry's car is given after seven days.
/// </summary>
public class LoginRewardDlg : BasePopupUI
{
    [Serializable]
    public class RewardSet
    {
        public string carName;
    }

    public RewardSet[] rewardSet;
    // One per rewardSet entry, each with a "Car" Text and a "Today" mark.
    public Transform[] dayItems;

    public override void show(Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        // A claim moves loginDay on (and a restart wraps 8 to 1), so once claimed today is the day before.
        int today = LocalDB.hasLoginReward ? LocalDB.loginDay - 1 : (LocalDB.loginDay + 5) % 7;
        for (int i = 0, len = dayItems.Length; i < len; i++)
        {
            dayItems[i].Find("Car").GetComponent<Text>().text = rewardSet[i].carName;
            dayItems[i].Find("Today").gameObject.SetActive(i == today);
        }
        transform.Find("Claim").gameObject.SetActive(LocalDB.hasLoginReward);
    }

    public void commonClick(GameObject btn)
    {
        switch (btn.name)
        {
            case "Claim":
                {
                    // Days 3 and 7 give a car, once.
                    if ((LocalDB.loginDay == 3 || LocalDB.loginDay == 7) && !LocalDB.loginRewardCar(LocalDB.loginDay))
                    {
                        LocalDB.updateCarUnlocked(LocalDB.loginDay == 3 ? XGlobal.XReadOnly.LOGIN_DAY_3_CAR : XGlobal.XReadOnly.LOGIN_DAY_7_CAR, true);
                        LocalDB.updateLoginRewardCar(LocalDB.loginDay, true);
                    }
                    // Cleared before closing, or the garage would offer the reward again.
                    LocalDB.updateLoginReward(false);
                    MsgFacade.sendMsg(MsgFacade.MsgType.HideLoginRewardDlg);
                }
                break;
        }
    }
}
