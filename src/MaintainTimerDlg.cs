/*
 * Shows the current car's repair timer and offers a free repair while XGlobal allows one.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Repair timer of the current car.
/// </summary>
public class MaintainTimerDlg : BasePopupUI
{
    public GameObject freeRepairBtn;

    public override void show(System.Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        freeRepairBtn.SetActive(XGlobal.canFreeRepair);
    }

    public void commonClick(GameObject btn)
    {
        switch (btn.name)
        {
            case "Btn-FreeRepair":
                XGlobal.getFreeRepair(LocalDB.curCarIdx);
                break;
        }
    }

    /// <summary>
    /// Any finished repair closes the dialog; carIdx is not compared with the current car.
    /// </summary>
    public void repairComplete(int carIdx)
    {
        hide();
    }
}
