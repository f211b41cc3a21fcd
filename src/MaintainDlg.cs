using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Car maintenance.
/// </summary>
public class MaintainDlg : BasePopupUI
{
    /// <summary>
    /// A free repair arrived: the car's wear goes to 0, which also clears its repair timer.
    /// </summary>
    public void repairComplete(int carIdx)
    {
        LocalDB.updateCarReducedMaintainNum(carIdx, -LocalDB.getCarReducedMaintainNum(carIdx));
        MsgFacade.sendMsg(MsgFacade.MsgType.UpdateCurCar);
    }
}
