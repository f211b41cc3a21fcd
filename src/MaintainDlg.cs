using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Car maintenance.
/// </summary>
public class MaintainDlg : BasePopupUI
{
    public Text wearTxt;
    public GameObject freeRepairBtn;

    public override void show(System.Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        updateContent();
    }

    void updateContent()
    {
        wearTxt.text = LocalDB.getCarReducedMaintainNum(LocalDB.curCarIdx) + "%";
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
    /// A free repair arrived: the car's wear goes to 0, which also clears its repair timer.
    /// </summary>
    public void repairComplete(int carIdx)
    {
        LocalDB.updateCarReducedMaintainNum(carIdx, -LocalDB.getCarReducedMaintainNum(carIdx));
        MsgFacade.sendMsg(MsgFacade.MsgType.UpdateCurCar);
        updateContent();
    }
}
