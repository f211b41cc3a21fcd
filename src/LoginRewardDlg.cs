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
}
