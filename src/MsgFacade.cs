using System;
using System.Collections.Generic;

/// <summary>
/// Message hub between the UI parts: sendMsg hands a message to every registered mediator.
/// </summary>
public static class MsgFacade
{
    public enum MsgType
    {
        ShowMainMenu, ShowGarage, ShowSelectLevel, ShowSelectMatch, ShowGuideScene, ShowAdToolPanel,
        ShowSettingDlg, ShowShopDlg, ShowCarSaleDlg, ShowBuyCarTip, ShowActiveSaleDlg, ShowNoticeDlg,
        ShowChangeNameDlg, ShowLoginRewardDlg, HideLoginRewardDlg, ShowFreeCoinDlg, HideFreeCoinDlg,
        ShowMaintainTimerDlg, HideMaintainTimerDlg, ShowRankDlg, HideRankDlg, HideCDKeyDlg,
        UpdateNums, UpdateCurCar, UpdateNewMissionRewardTip, MissionDlgScrollToReward, OnBack,
        PaySuccess, PayFailed, GetFreeMoneySuccess, GetFreeRepairSuccess, GetFreeColorSuccess,
        GetFreeTrialCarSuccess, LoadReadJsonFromRAWSuccess, LoadABcarSuccess
    }

    static List<MsgMediator> mediators = new List<MsgMediator>();

    public static void registorMediator(MsgMediator mediator)
    {
        if (!mediators.Contains(mediator))
        {
            mediators.Add(mediator);
        }
    }

    public static void removeMediator(MsgMediator mediator)
    {
        mediators.Remove(mediator);
    }

    public static void sendMsg(MsgType msgId, object body = null, Action action = null)
    {
        // A handler may register or remove mediators; one removed meanwhile gets nothing.
        MsgMediator[] receivers = mediators.ToArray();
        for (int i = 0, len = receivers.Length; i < len; i++)
        {
            if (mediators.Contains(receivers[i]))
            {
                receivers[i].handleMsg(msgId, body, action);
            }
        }
    }
}
