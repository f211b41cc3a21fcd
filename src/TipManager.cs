/*
 * Shows and hides a set of popup tips through one scene instance that Awake stores in a static
 * field, so other code calls the static showTip without holding a reference. showTip picks a
 * private setter by mode and casts the optional argument to the type that setter takes: a string
 * for Normal and PayPush, an int car index for GetCar, and nothing for RatePush. The car, pay and
 * rate panels and the suggestion panel share one mask object, which is switched on or off together
 * with them. The normal tip is a timed toast with no mask. The public button handlers close their
 * panel through the same setters, and onBack closes all of them at once.
 */
using UnityEngine;

public class TipManager : MonoBehaviour
{
    public enum TipMode
    {
        Normal,
        GetCar,
        PayPush,
        RatePush
    }

    /// <summary>
    /// Set in Awake. While it is still null, showTip returns without doing anything.
    /// </summary>
    public static TipManager instance = null;

    public Transform normalTip;
    public Transform getCarTip;
    public Transform payPushTip;
    public Transform ratePushTip;
    public Transform suggestion;

    /// <summary>
    /// Found as a child named MaskBtn. It may stay null, so every use checks it first.
    /// </summary>
    private GameObject maskBtn;

    void Awake()
    {
        instance = this;

        Transform maskTr = transform.Find("MaskBtn");
        if (maskTr != null)
        {
            maskBtn = maskTr.gameObject;
            maskBtn.SetActive(false);
        }

        // This only stops Unity's per-frame callbacks. showTip and the button handlers are called
        // directly, so they still run.
        this.enabled = false;
    }

    /// <summary>
    /// obj must match the mode. For GetCar it must be a boxed int, because casting null to int
    /// throws.
    /// </summary>
    public static void showTip(TipMode type, object obj = null)
    {
        if (instance == null)
        {
            return;
        }

        switch (type)
        {
            case TipMode.Normal:
                {
                    instance.setNormalTip(true, (string)obj);
                    break;
                }
            case TipMode.GetCar:
                {
                    instance.setGetCarTip(true, (int)obj);
                    break;
                }
            case TipMode.PayPush:
                {
                    instance.setPayPushTip(true, (string)obj);
                    break;
                }
            case TipMode.RatePush:
                {
                    instance.setRatePushTip(true);
                    break;
                }
        }

    }

    //tip相关函数
    private void setNormalTip(bool show, string content)
    {
        if (normalTip == null)
        {
            return;
        }

        // Stopping the running timer first lets a new tip restart the 2.5 second countdown, so an
        // older tween's completion cannot hide it early.
        Go.killAllTweensWithTarget(normalTip);

        // Turning an already shown tip off before showing it again makes Unity run OnDisable and
        // then OnEnable on its components, so a repeated tip replays them.
        if (normalTip.gameObject.activeSelf)
        {
            normalTip.gameObject.SetActive(false);
        }

        normalTip.gameObject.SetActive(show);

        // A null content shows the tip with its previous text and starts no timer, so it stays up
        // until the next call.
        if (show && content != null)
        {
            normalTip.Find("Text").GetComponent<UnityEngine.UI.Text>().text = content;

            // The config adds no tween properties. The call is used for its completion after 2.5
            // seconds, which hides the tip.
            Go.to(normalTip, 2.5f, new GoTweenConfig()).
                setOnCompleteHandler((c) =>
                {
                    normalTip.gameObject.SetActive(false);
                });
        }


    }

    private void setGetCarTip(bool show, int carIdx)
    {
        if (getCarTip == null)
        {
            return;
        }

        if (maskBtn != null)
        {
            maskBtn.SetActive(show);
        }

        getCarTip.gameObject.SetActive(show);

		// Close calls pass -1, which skips the config lookups. Otherwise the key's range sprite
		// and the car name are read from the car config at carIdx.
		if (show && carIdx >= 0)
		{
			getCarTip.Find("carkey/levels").GetComponent<UnityEngine.UI.Image>().sprite = XGlobal.instance.carRangeImg[((int)XGameConfigs.instance.cars[carIdx].carRangeId)];
			getCarTip.Find("Image/Text").GetComponent<UnityEngine.UI.Text>().text = XGameConfigs.instance.cars[carIdx].name;
		}
    }

    private void setPayPushTip(bool show, string content)
    {
        if (payPushTip == null)
        {
            return;
        }

        if (maskBtn != null)
        {
            maskBtn.SetActive(show);
        }

        payPushTip.gameObject.SetActive(show);
    }

    private void setRatePushTip(bool show)
    {
        if (ratePushTip == null)
        {
            return;
        }

        if (maskBtn != null)
        {
            maskBtn.SetActive(show);
        }

        ratePushTip.gameObject.SetActive(show);
    }

    public void onGetCarTipOk()
    {
        setGetCarTip(false, -1);
    }

    public void goToGetVip()
    {
        setPayPushTip(false, null);
        // The payload asks the shop dialog to open on its Vip tab.
        MsgFacade.sendMsg(MsgFacade.MsgType.ShowShopDlg, ShopDlg.ShopTabState.Vip, null);
        
    }

    public void goToRate()
    {
        setRatePushTip(false);
        // goToRate and notGoRate both record the player as rated, so either answer is stored the
        // same way.
        LocalDB.updatePlayerRated(true);
        RiseSdk.Instance.Rate();
    }

    public void notGoRate()
    {
        setRatePushTip(false);
        LocalDB.updatePlayerRated(true);
        // Closing the rate tip turned the mask off, so it is switched back on here for the
        // suggestion panel.
        if (maskBtn != null)
        {
            maskBtn.SetActive(true);
        }
        suggestion.gameObject.SetActive(true);
    }

    /// <summary>
    /// Reports whether any masked panel was open before closing them all, so the caller can tell
    /// whether the back press was used here. The normal toast is neither checked nor closed.
    /// </summary>
    public bool onBack()
    {
        bool result = getCarTip.gameObject.activeSelf || payPushTip.gameObject.activeSelf || ratePushTip.gameObject.activeSelf || suggestion.gameObject.activeSelf;
        setGetCarTip(false, -1);
        setPayPushTip(false, null);
        setRatePushTip(false);
        submitSuggestion();

        return result;
    }

    /// <summary>
    /// Also called by onBack to close the suggestion panel together with the mask.
    /// </summary>
    public void submitSuggestion()
    {
        if (maskBtn != null)
        {
            maskBtn.SetActive(false);
        }
        suggestion.gameObject.SetActive(false);
    }


}
