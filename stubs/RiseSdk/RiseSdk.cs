// Stand-in for RiseSdk, the ad, billing, analytics, app and config SDK (an Android plugin). This is
// not the original SDK: every call is recorded in Calls and logged; billing answers unpaid and
// installed apps are none unless a test says otherwise; reward ads count as watched.
using System;
using System.Collections.Generic;
using UnityEngine;

public class RiseSdk
{
    private static RiseSdk instance = new RiseSdk();

    public static RiseSdk Instance
    {
        get { return instance; }
    }

    /// <summary>Every SDK call as "Method(arg, ...)", oldest first.</summary>
    public List<string> Calls = new List<string>();

    private bool paid;
    private HashSet<string> installedApps = new HashSet<string>();

    /// <summary>Test hook: Pay answers result 1 (paid) instead of 0.</summary>
    public void SetPaid(bool paid)
    {
        this.paid = paid;
    }

    /// <summary>Test hook: HasApp(pkg) answers installed.</summary>
    public void SetAppInstalled(string pkg, bool installed)
    {
        if (installed)
            installedApps.Add(pkg);
        else
            installedApps.Remove(pkg);
    }

    private void record(string method, params object[] args)
    {
        string call = method + "(" + string.Join(", ", args) + ")";
        Calls.Add(call);
        Debug.Log("RiseSdk: " + call);
    }

    public void Init() { record("Init"); }

    public void TrackEvent(string category, string action, string label) { record("TrackEvent", category, action, label); }

    public void TrackEvent(string category, string action, string label, int value) { record("TrackEvent", category, action, label, value); }

    public string GetConfig(int id)
    {
        record("GetConfig", id);
        return "0";
    }

    public string GetConfig(string pkg, int id)
    {
        record("GetConfig", pkg, id);
        return "0";
    }

    public void ShowBanner(int pos) { record("ShowBanner", pos); }

    public void CloseBanner() { record("CloseBanner"); }

    public void ShowAd(string tag) { record("ShowAd", tag); }

    /// <summary>The ad counts as watched to the end: OnRewardAdEvent(true, id) is raised at once.</summary>
    public void ShowRewardAd(int id)
    {
        record("ShowRewardAd", id);
        RiseSdkListener.raiseRewardAd(true, id);
    }

    /// <summary>Raises OnPaymentEvent(1 if SetPaid(true) else 0, billingId) at once.</summary>
    public void Pay(int billingId)
    {
        record("Pay", billingId);
        RiseSdkListener.raisePayment(paid ? 1 : 0, billingId);
    }

    public bool HasApp(string pkg)
    {
        record("HasApp", pkg);
        return installedApps.Contains(pkg);
    }

    public void LaunchApp(string pkg) { record("LaunchApp", pkg); }

    public void GetApp(string url) { record("GetApp", url); }

    public void Rate() { record("Rate"); }

    public void OnExit() { record("OnExit"); }

    /// <summary>The extra data bundled with the game (Resources/Data/ExtraData).</summary>
    public string GetExtraData()
    {
        record("GetExtraData");
        return Resources.Load<TextAsset>("Data/ExtraData").text;
    }
}

/// <summary>The SDK's callbacks. Nothing raises OnReceiveServerExtra: no server answers.</summary>
public static class RiseSdkListener
{
    public static event Action<bool, int> OnRewardAdEvent;
    public static event Action<int, int> OnPaymentEvent;
#pragma warning disable CS0067
    public static event Action<string> OnReceiveServerExtra;
#pragma warning restore CS0067

    internal static void raiseRewardAd(bool watched, int id)
    {
        if (OnRewardAdEvent != null)
            OnRewardAdEvent(watched, id);
    }

    internal static void raisePayment(int result, int billingId)
    {
        if (OnPaymentEvent != null)
            OnPaymentEvent(result, billingId);
    }
}
