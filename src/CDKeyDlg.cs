/*
 * Handles the redeem-code popup's buttons by GameObject name. One button opens an external page,
 * Confirm submits the typed code, and Btn-Close asks through MsgFacade for the dialog to be
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDKeyDlg : BasePopupUI
{
    public InputField inputTxt;

    public void commonClick(GameObject btn)
    {
        switch (btn.name)
        {
            case "FaceBook":
                {
                    Application.OpenURL("https://www.facebook.com/ExampleRacingGamePage/");
                }
                break;
            case "Confirm":
                {
                    // Empty text, or text that XGlobal.IsNumAndEnCh rejects, is ignored without
                    // any message.
                    if (string.IsNullOrEmpty(inputTxt.text) || !XGlobal.IsNumAndEnCh(inputTxt.text))
                    {
                        return;
                    }

                    // The button stays disabled until the delayDo callback with 1 re-enables it,
                    // which limits repeated submits; the null check covers a button destroyed in
                    // the meantime.
                    btn.GetComponent<Button>().interactable = false;

                    DelayInvoke.delayDo(() =>
                        {
                            if (btn != null)
                            {
                                btn.GetComponent<Button>().interactable = true;
                            }
                        }, 1);

                    XGlobal.getCDKeyReward(inputTxt.text);
                }
                break;
            case "Btn-Close":
                {
                    MsgFacade.sendMsg(MsgFacade.MsgType.HideCDKeyDlg);
                }
                break;
        }
    }
}
