/*
 * Shop popup that, on show, refreshes which car gift offers are visible and the VIP level label,
 * both from LocalDB. setShopTab shows one tab page and hides the rest, and button clicks start a
 * billing request chosen by the button's name. Purchase results are not handled here;
 * buyVipSuccess and checkCarGiftState only read LocalDB, so calling either again refreshes its
 * part of the view.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop with diamond, VIP and car gift tabs.
/// </summary>
public class ShopDlg : BasePopupUI
{
    public enum ShopTabState
    {
        Diamond,
        Vip,
        CarGift,
    }

    public GameObject[] tabs;
    public Text vipLevelTxt;
    public GameObject[] carGifts;

    public override void show(System.Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        checkCarGiftState();
        buyVipSuccess();
    }

    public void setShopTab(ShopTabState state)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            // The tabs array must follow the enum order (Diamond 0, Vip 1, CarGift 2). For
            // example, setShopTab(Vip) activates tabs[1] and deactivates the others, and a value
            // past the end of the array hides every tab.
            tabs[i].SetActive(i == (int)state);
        }
    }

    /// <summary>
    /// With vipLv 2 the label shows "3", and with -1 it is cleared.
    /// </summary>
    public void buyVipSuccess()
    {
        // vipLv counts tiers from 0 and is -1 before the first VIP.
        vipLevelTxt.text = LocalDB.vipLv >= 0 ? "" + (LocalDB.vipLv + 1) : "";
    }

    public void checkCarGiftState()
    {
        for (int i = 0; i < carGifts.Length; i++)
        {
            // Array position i is the gift index passed to LocalDB, so the order of carGifts must
            // match LocalDB's gift numbering.
            carGifts[i].SetActive(LocalDB.getCarGiftState(i));
        }
    }

    public void commonClick(GameObject btn)
    {
        // Each button name maps to exactly one XGlobal.XReadOnly billing id, and names not listed
        // start no billing.
        switch (btn.name)
        {
            case "BuyDiamond12":
                XGlobal.DoBilling(XGlobal.XReadOnly.BuyDiamond12);
                break;
            case "BuyDiamond36":
                XGlobal.DoBilling(XGlobal.XReadOnly.BuyDiamond36);
                break;
            case "BuyDiamond60":
                XGlobal.DoBilling(XGlobal.XReadOnly.BuyDiamond60);
                break;
            case "BuyDiamond110":
                XGlobal.DoBilling(XGlobal.XReadOnly.BuyDiamond110);
                break;
            case "BuyDiamond200":
                XGlobal.DoBilling(XGlobal.XReadOnly.BuyDiamond200);
                break;
            case "BuyDiamond300":
                XGlobal.DoBilling(XGlobal.XReadOnly.BuyDiamond300);
                break;
            case "BuyVipNormal":
                XGlobal.DoBilling(XGlobal.XReadOnly.BuyVipNormal);
                break;
            case "BuyCarGift1":
                XGlobal.DoBilling(XGlobal.XReadOnly.BuyCarGift1_CarId_6);
                break;
            case "BuyCarGift2":
                XGlobal.DoBilling(XGlobal.XReadOnly.BuyCarGift2_CarId_14_15_16);
                break;
        }
    }
}
