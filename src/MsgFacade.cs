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

    /// <summary>
    /// Delivers to a copy of the list, so a handler may register or remove mediators; one removed
    /// meanwhile does not get the message.
    /// </summary>
    public static void sendMsg(MsgType msgId, object body = null, Action action = null)
    {
        foreach (MsgMediator mediator in mediators.ToArray())
        {
            if (mediators.Contains(mediator))
            {
                mediator.handleMsg(msgId, body, action);
            }
        }
    }
}
