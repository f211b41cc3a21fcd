using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Repair timer of the current car.
/// </summary>
public class MaintainTimerDlg : BasePopupUI
{
    public void repairComplete(int carIdx)
    {
        hide();
    }
}
