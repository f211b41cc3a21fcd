using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Free gold and diamonds for watching a reward ad.
/// </summary>
public class FreeCoinDlg : BasePopupUI
{
    /// <summary>
    /// Closes through GarageScene so its popup state follows.
    /// </summary>
    public void getFreeMoneySuccess()
    {
        MsgFacade.sendMsg(MsgFacade.MsgType.HideFreeCoinDlg);
    }
}
