/*
 * Main menu screen that registers with the message hub in Awake and reacts to two messages. OnBack
 * saves local data and exits through the SDK. LoadReadJsonFromRAWSuccess sets isDelay and the
 * sibling WaitMask from whether extra data has arrived. While isDelay is true, onStart does
 * nothing. Otherwise it hides the menu and asks for the guide scene or the garage, depending on
 * hasForceGuide.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMainMenu : BaseUI, MsgMediator
{
    // Use this for initialization
    void Awake() {
        MsgFacade.registorMediator(this);
	}

	//override
	public override void show(System.Action showCompleteEvent = null)
	{
		base.show(showCompleteEvent);
        RiseSdk.Instance.CloseBanner();
		// show reads extraDataGetted again, so the mask matches the current load state even if the
		// message came earlier.
		transform.parent.Find("WaitMask").gameObject.SetActive(!LocalDB.extraDataGetted);
    }

	//override
	public override void hide(System.Action hideCompleteEvent = null)
	{
		base.hide(hideCompleteEvent);
	}

	//override
	public override void HideAnimationEnd()
	{
		base.HideAnimationEnd();

    }

    public void handleMsg(MsgFacade.MsgType msgId, object body,System.Action action)
    {
        if (msgId == MsgFacade.MsgType.OnBack)
        {
            LocalDB.save();
			RiseSdk.Instance.OnExit();
        }

        if(msgId == MsgFacade.MsgType.LoadReadJsonFromRAWSuccess)
        {
			Debug.Log("LocalDB.extraDataGetted: " + LocalDB.extraDataGetted);
			isDelay = !LocalDB.extraDataGetted;
			transform.parent.Find("WaitMask").gameObject.SetActive(!LocalDB.extraDataGetted);
        }
    }

    /// <summary>
    /// Undoes the registration made in Awake.
    /// </summary>
    public void removeMsgListener()
    {
        MsgFacade.removeMediator(this);
    }

    //Button
    public void onStart()
    {
        if (isDelay)
        {
            return;
        }
        hide();
		if (LocalDB.hasForceGuide)
		{
			MsgFacade.sendMsg(MsgFacade.MsgType.ShowGuideScene,null);
		}
		else
		{
			MsgFacade.sendMsg(MsgFacade.MsgType.ShowGarage, null);
		}
		
    }

    public void onSetting()
    {
        MsgFacade.sendMsg(MsgFacade.MsgType.ShowSettingDlg, null);
    }
}
