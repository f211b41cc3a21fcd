using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop with diamond, VIP and car gift tabs.
/// </summary>
public class ShopDlg : BasePopupUI
{
    /// <summary>
    /// GarageScene casts an int to this, so the order matters.
    /// </summary>
    public enum ShopTabState
    {
        Diamond,
        Vip,
        CarGift,
    }

    /// <summary>
    /// One tab per ShopTabState, in its order.
    /// </summary>
    public GameObject[] tabs;
    public Text vipLevelTxt;
    /// <summary>
    /// Car gift offer i is shown while LocalDB.getCarGiftState(i) is true.
    /// </summary>
    public GameObject[] carGifts;

    public override void show(System.Action showCompleteEvent = null)
    {
        base.show(showCompleteEvent);
        checkCarGiftState();
    }

    public void setShopTab(ShopTabState state)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].SetActive(i == (int)state);
        }
    }

    public void buyVipSuccess()
    {
        vipLevelTxt.text = "" + LocalDB.vipLv;
    }

    public void checkCarGiftState()
    {
        for (int i = 0; i < carGifts.Length; i++)
        {
            carGifts[i].SetActive(LocalDB.getCarGiftState(i));
        }
    }
}
