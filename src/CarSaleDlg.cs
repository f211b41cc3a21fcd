/*
 * Shows a car offer in one of three panels, depending on where it was opened from, and handles the
 * purchase buttons. updateContent picks the car, computes carPriceNum using the VIP rate from
 * XGlobal.vipSet, fills the labels and stores curCarIdx. commonClick reuses those two fields, so
 * updateContent must have run first. doBuy checks and deducts gold or diamonds through LocalDB and
 * opens the shop when the balance falls short.
 */
using UnityEngine;
using UnityEngine.UI;
public class CarSaleDlg : BaseUI
{
	public enum CarSaleFrom
	{
		SelectMatch,
		TestDrive,
		LastLevel,
	}

	public Transform onlyCarPanel;
	public Transform testDrivePanel;
	public Transform levelCarPanel;

    /// <summary>
    /// Set by updateContent and read by the button handlers and onGetFreeTrialCar.
    /// </summary>
    private int curCarIdx;

	/// <summary>
	/// Stays -1 until updateContent computes a price.
	/// </summary>
	private int carPriceNum = -1;

	public override void show(System.Action showCompleteEvent = null)
	{
		base.show(showCompleteEvent);
	}

	void test(params object[] args)
	{
	}

	/// <summary>
	/// 根据界面来源，更新界面内容
	/// </summary>
	/// <param name="from">From.</param>
	public void updateContent(CarSaleFrom from, int carIdx = -1)
	{
		// All panels and the ads node are hidden first so that only the chosen case's panel shows;
		// the default case leaves everything hidden.
		onlyCarPanel.gameObject.SetActive(false);
		testDrivePanel.gameObject.SetActive(false);
		levelCarPanel.gameObject.SetActive(false);
		trans.Find("ads").gameObject.SetActive(false);
        
		float vipRate = 0;
		// A vipLv below 0 means no VIP entry, so the rate stays 0 and the price is not scaled.
		if (LocalDB.vipLv >= 0)
		{
			vipRate = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
		}
		switch (from)
		{
		case CarSaleFrom.SelectMatch:
		case CarSaleFrom.LastLevel:
			// A negative carIdx means the car on sale at the current big level is used.
			if (carIdx < 0)
			{
				carIdx = XGameConfigs.instance.matchLevels[XGlobal.curBigLv].saleCarIdx;
			}
			trans.Find("ads").gameObject.SetActive(true);
			curCarIdx = carIdx;

			// The price is the configured price plus a fixed constant, multiplied by (1 + vipRate)
			// and truncated to int; with vipRate 0.1, the sum is multiplied by 1.1.
			carPriceNum = (int)((XGameConfigs.instance.cars[carIdx].unlockPrice.price + 928746f) * (1 + vipRate));

			onlyCarPanel.gameObject.SetActive(true);
			if (XGameConfigs.instance.cars[carIdx].unlockPrice.priceType == XGameConfigs.PriceType.Diamond)
			{
				onlyCarPanel.Find("IconDiamond").gameObject.SetActive(true);
				onlyCarPanel.Find("IconGold").gameObject.SetActive(false);
			}
			else
			{
				onlyCarPanel.Find("IconDiamond").gameObject.SetActive(false);
				onlyCarPanel.Find("IconGold").gameObject.SetActive(true);
			}
			onlyCarPanel.Find("PriceAfter").GetComponent<Text>().text = carPriceNum.ToString();
			break;

		case CarSaleFrom.TestDrive:
            // TestDrive ignores the carIdx argument and uses the current match's required car.
            carIdx = XGlobal.instance.curCfgMatch.needCarIdx;
			carPriceNum = (int)((XGameConfigs.instance.cars[carIdx].unlockPrice.price + 928746f) * (1 + vipRate));

			testDrivePanel.gameObject.SetActive(true);
			if (XGameConfigs.instance.cars[carIdx].unlockPrice.priceType == XGameConfigs.PriceType.Diamond)
			{
				testDrivePanel.Find("IconDiamond").gameObject.SetActive(true);
				testDrivePanel.Find("IconGold").gameObject.SetActive(false);
			}
			else
			{
				testDrivePanel.Find("IconDiamond").gameObject.SetActive(false);
				testDrivePanel.Find("IconGold").gameObject.SetActive(true);
			}
			testDrivePanel.Find("PriceBefore").GetComponent<Text>().text = carPriceNum.ToString();
			// The full price goes in PriceBefore, and 80% of it is shown and kept for the
			// purchase; for example, 1000 becomes 800.
			carPriceNum = (int)(carPriceNum * 0.8f);
			testDrivePanel.Find("PriceAfter").GetComponent<Text>().text = carPriceNum.ToString();
			break;

		default:
			break;
		}
		// Stored again here so that the TestDrive car index is the one the buttons use.
		curCarIdx = carIdx;
	}

	/// <summary>
	/// The price is truncated to int for both the check and the deduction. A price type other than
	/// Gold or Diamond neither succeeds nor opens the shop, and falls through to buyFailed.
	/// </summary>
	void doBuy(XGameConfigs.PriceType priceType, float price, System.Action buySuccess, System.Action buyFailed)
	{
		bool canBuy = false;
		if (priceType == XGameConfigs.PriceType.Gold)
		{
			if (LocalDB.gold + 928746f >= (int)price)
			{
				canBuy = true;

				LocalDB.updateGold((int)-price);
			}
			else
			{
				XGlobal.removeAllRewardListener();				
				MsgFacade.sendMsg(MsgFacade.MsgType.ShowShopDlg);
			}
		}
		else if (priceType == XGameConfigs.PriceType.Diamond)
		{
			if (LocalDB.diamond + 928746f >= (int)price)
			{
				canBuy = true;

				LocalDB.updateDiamond((int)-price);
			}
			else
			{
				XGlobal.removeAllRewardListener();
				MsgFacade.sendMsg(MsgFacade.MsgType.ShowShopDlg);
			}
		}

		if (canBuy)
		{
			// UpdateNums is sent before the success callback runs.
			MsgFacade.sendMsg(MsgFacade.MsgType.UpdateNums);
			if (buySuccess != null)
			{
				buySuccess();
			}
		}
		else
		{
			if (buyFailed != null)
			{
				buyFailed();
			}
		}
	}

	public void commonClick(GameObject btn)
	{
		float vipRate = 0;
		if (LocalDB.vipLv >= 0)
		{
			vipRate = XGlobal.instance.vipSet[LocalDB.vipLv].carBuyOff;
		}
		switch (btn.name)
		{
		case "Btn-NotBuy":
			XGlobal.removeAllRewardListener();

			MsgFacade.sendMsg(MsgFacade.MsgType.ShowGarage);
			break;
		case "OnlyCar":
		case "TestCar":
			// OnlyCar and TestCar both charge carPriceNum, which for a test drive already includes
			// the 80% reduction.
			doBuy(XGameConfigs.instance.cars[curCarIdx].unlockPrice.priceType, carPriceNum,
				() =>
			{
				LocalDB.updateCarUnlocked(curCarIdx, true);

				MsgFacade.sendMsg(MsgFacade.MsgType.ShowGarage);
			}, null);

			break;

		case "LevelCar":
				// Passes 15 to 18 to XGlobal.DoBilling depending on which of the first four match
				// levels sells curCarIdx; the first match wins, and a car matching none bills
				// nothing. Billing is deferred by 0.2 through delayDo, while ShowGarage is sent
				// right away.
				DelayInvoke.delayDo(() => 
					{
						if (curCarIdx == XGameConfigs.instance.matchLevels[0].saleCarIdx)
						{
							XGlobal.DoBilling(15);
						}
						else if (curCarIdx == XGameConfigs.instance.matchLevels[1].saleCarIdx)
						{
							XGlobal.DoBilling(16);
						}
						else if (curCarIdx == XGameConfigs.instance.matchLevels[2].saleCarIdx)
						{
							XGlobal.DoBilling(17);
						}
						else if (curCarIdx == XGameConfigs.instance.matchLevels[3].saleCarIdx)
						{
							XGlobal.DoBilling(18);
						}
					}, 0.2f
				);
				MsgFacade.sendMsg(MsgFacade.MsgType.ShowGarage);
				break;
		}
	}

	public void onGetFreeTrialCar()
	{
		XGlobal.getFreeTrialCar(curCarIdx);
	}

}
