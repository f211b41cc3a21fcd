using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Message hub between the UI parts: sendMsg hands a message to every registered mediator that is active.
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
        // As with Unity's messages, a mediator on an inactive object gets nothing. The receivers are
        // taken once: one a handler shows waits for the next message, one removed meanwhile gets nothing.
        List<MsgMediator> receivers = mediators.FindAll(m => !(m is MonoBehaviour mb) || mb.gameObject.activeInHierarchy);
        for (int i = 0, len = receivers.Count; i < len; i++)
        {
            if (mediators.Contains(receivers[i]))
            {
                receivers[i].handleMsg(msgId, body, action);
            }
        }
    }
}
