/*
 * Counts down every frame to the next free gold and diamond reward, and passes button clicks on to
 * XGlobal.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Free gold and diamonds for watching a reward ad.
/// </summary>
public class FreeCoinDlg : BasePopupUI
{
    public Button goldBtn;
    public Text goldTxt;
    public Button diamondBtn;
    public Text diamondTxt;

    void Update()
    {
        // The local-time seconds that LocalDB.startFreeCoinTime and startFreeDiamondTime record.
        long curTime = (System.DateTime.Now.Ticks - System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0)).Ticks) / 10000000;
        updateBtn(goldBtn, goldTxt, LocalDB.getFreeCoinStartTime() + XGlobal.XReadOnly.FREE_COIN_INTERVAL - curTime);
        updateBtn(diamondBtn, diamondTxt, LocalDB.getFreeDiamondStartTime() + XGlobal.XReadOnly.FREE_DIAMOND_INTERVAL - curTime);
    }

    /// <summary>
    /// For example, start 1000, interval 300 and now 1200 give 100: the button is off and shows
    /// "100s". At 1300 the count reaches 0 and the button shows "FREE".
    /// </summary>
    void updateBtn(Button btn, Text txt, long leftTime)
    {
        btn.interactable = leftTime <= 0;
        txt.text = leftTime > 0 ? leftTime + "s" : "FREE";
    }

    /// <summary>
    /// Buttons are told apart by object name; any other name does nothing.
    /// </summary>
    public void commonClick(GameObject btn)
    {
        switch (btn.name)
        {
            case "Btn-Gold":
                XGlobal.getFreeGold();
                break;
            case "Btn-Diamond":
                XGlobal.getFreeDiamond();
                break;
        }
    }

    /// <summary>
    /// Closes the dialog by sending a message rather than by hiding itself.
    /// </summary>
    public void getFreeMoneySuccess()
    {
        MsgFacade.sendMsg(MsgFacade.MsgType.HideFreeCoinDlg);
    }
}
