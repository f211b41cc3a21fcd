/*
 * Exercises the UI helper components one at a time: tips, rating, the garage car and paint list,
 * fades, the FPS panel, progress bars, drag rotation, the ring buffer and dialog animation phases.
 * Most tests open the garage first and then drive components by direct calls or simulated clicks,
 * advancing time with Wait or whole frames with EngineHost.RunFrames. Timings and frame counts in
 * the asserts are tied to those waits, so a changed wait means the expected numbers must change
 * too.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UiPartTests : GameTest
{
    const string Tip = "TipCanvas/";

    /// <summary>
    /// The second AudioSource on AudioPlayer is the one the tap and get-car sounds are checked on.
    /// </summary>
    static AudioSource SoundSource => Host.Find("AudioPlayer").GetComponents<AudioSource>()[1];

    [Fact]
    public void ANormalTipHidesAfterTwoAndAHalfSecondsAndASecondOneRestartsTheTime()
    {
        TipManager.showTip(TipManager.TipMode.Normal, "first");
        Wait(2);
        TipManager.showTip(TipManager.TipMode.Normal, "second");
        // At three seconds the first tip would already have hidden at 2.5 if its timer had not
        // restarted; the second hides 2.5 seconds after it was shown, by the next check.
        Wait(1);

        Assert.True(Active(Tip + "NormalTip"));
        Assert.Equal("second", TextAt(Tip + "NormalTip/Text"));
        Wait(1.5f);
        Assert.False(Active(Tip + "NormalTip"));
    }

    [Fact]
    public void GetCarPayPushAndRatePushTipsShowWithTheMaskAndOnBackClosesThem()
    {
        TipManager tips = TipManager.instance;
        // onBack returns false when nothing is open and true when it closes a tip, and each close
        // also hides the mask.
        Assert.False(tips.onBack());

        TipManager.showTip(TipManager.TipMode.GetCar, 6);
        Assert.True(Active(Tip + "GetCarTip"));
        Assert.True(Active(Tip + "MaskBtn"));
        Assert.Equal("911", TextAt(Tip + "GetCarTip/Image/Text"));
        Assert.Equal("Range-B", Get<Image>(Tip + "GetCarTip/carkey/levels").sprite.name);
        Assert.True(tips.onBack());
        Assert.False(Active(Tip + "GetCarTip"));
        Assert.False(Active(Tip + "MaskBtn"));

        TipManager.showTip(TipManager.TipMode.PayPush, "VIP");
        Assert.True(Active(Tip + "PayPushTip"));
        Assert.True(Active(Tip + "MaskBtn"));
        Assert.True(tips.onBack());

        TipManager.showTip(TipManager.TipMode.RatePush);
        Assert.True(Active(Tip + "RatePushTip"));
        Assert.True(Active(Tip + "MaskBtn"));
    }

    [Fact]
    public void GoToGetVipOpensTheShopOnTheVipTab()
    {
        EnterGarage();
        TipManager.showTip(TipManager.TipMode.PayPush, "VIP");

        Do("TipCanvas goToGetVip");

        Assert.False(Active(Tip + "PayPushTip"));
        Assert.True(Active("Canvas/ShopDlg"));
        Assert.True(Active("Canvas/ShopDlg/Tabs/Vip"));
        Assert.False(Active("Canvas/ShopDlg/Tabs/Diamond"));
    }

    [Fact]
    public void RateCallsTheSdkAndNotRatingShowsTheSuggestionUntilSubmitted()
    {
        TipManager.showTip(TipManager.TipMode.RatePush);
        Do("TipCanvas goToRate");
        Assert.True(LocalDB.getPlayerRated());
        Assert.Contains("Rate()", RiseSdk.Instance.Calls);
        Assert.False(Active(Tip + "RatePushTip"));

        // Clearing the rated flag lets the rate tip be shown and answered again; choosing not to
        // rate still marks the player as rated.
        LocalDB.updatePlayerRated(false);
        TipManager.showTip(TipManager.TipMode.RatePush);
        Do("TipCanvas notGoRate");
        Assert.True(LocalDB.getPlayerRated());
        Assert.False(Active(Tip + "RatePushTip"));
        Assert.True(Active(Tip + "Suggestion"));
        Assert.True(Active(Tip + "MaskBtn"));

        Do("TipCanvas submitSuggestion");
        Assert.False(Active(Tip + "Suggestion"));
        Assert.False(Active(Tip + "MaskBtn"));
    }

    [Fact]
    public void TheGarageCarAndPaintListWorkThroughTheirUiParts()
    {
        EnterGarage();
        CarInGarage car = Host.Find("GarageRoot/CarRoot").GetComponentInChildren<CarInGarage>();
        // The car is offset by the negative of its centerAxis local position.
        Assert.Equal(-car.centerAxis.localPosition, car.transform.localPosition);

        Do("Canvas OnOperateColor");
        Wait(2);
        Assert.False(SoundSource.isPlaying);
        // Clicks the fourth colour and then the paint button directly, bypassing the event system
        // with a null event.
        Host.Find("Canvas/Garage/OperateColor/CarColors").transform.GetChild(3).GetComponent<UIButton>().OnPointerClick(null);
        Get<UITapSound>("Canvas/Garage/OperateColor/Btn-Painting").OnPointerClick(null);

        Assert.Equal(XGlobal.instance.carColors[3], car.bodyRenderer.material.color);
        // After painting, the material takes carColors[3], the price label reads 2, and the sound
        // stops within two seconds; the get-car tip then plays it again.
        Assert.Equal("2", TextAt("Canvas/Garage/OperateColor/Icon/Price"));
        Assert.True(SoundSource.isPlaying);
        Wait(2);
        Assert.False(SoundSource.isPlaying);
        TipManager.showTip(TipManager.TipMode.GetCar, 1);
        Assert.True(SoundSource.isPlaying);
    }

    [Fact]
    public void TheMatchPictureFadesInAShadowKeepsItsRotationAndRaceInputTurnsItselfOff()
    {
        EnterGarage();
        Transform table = Host.Find("GarageRoot/CarRoot").transform;
        Transform shadow = new GameObject("Shadow").transform;
        shadow.SetParent(table, false);
        shadow.gameObject.AddComponent<FixedAxisY>();
        Quaternion start = shadow.rotation;
        Wait(1);
        // FixedAxisY keeps the shadow's rotation at its starting value while it stays parented
        // under the car root.
        Assert.Equal(start, shadow.rotation);

        Do("Canvas OnNext");
        Wait(1);
        Do("Canvas/SelectLevel onClickLevelBtn 0");
        UIFadeImage fade = Get<UIFadeImage>("Canvas/SelectMatch/Panel/Picture");
        // Checked straight after selection, the picture is mid-fade; after 1.5 more seconds it is
        // fully opaque and the fade component has disabled itself.
        Assert.InRange(Get<RawImage>("Canvas/SelectMatch/Panel/Picture").color.a, 0.1f, 0.9f);
        Wait(1.5f);
        Assert.Equal(1, Get<RawImage>("Canvas/SelectMatch/Panel/Picture").color.a);
        Assert.False(fade.enabled);

        EngineHost.LoadScene("LV1_01_City");
        EngineHost.RunFrames(2);
        // Two frames after loading the race scene, XInputDevice has turned itself off.
        Assert.False(Get<XInputDevice>("Input").enabled);
    }

    [Fact]
    public void TheFpsPanelHidesAtStartAndDrawsWhenShown()
    {
        GameObject panel = new GameObject("FPS");
        panel.AddComponent<FPS>();
        EngineHost.RunFrames(1);
        // An FPS component added at runtime deactivates its object in its first frame;
        // reactivating it and running a frame must log no errors.
        Assert.False(panel.activeSelf);

        panel.SetActive(true);
        EngineHost.RunFrames(1);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ProgressBarColourFollowsTheShareAndValueTweensTheFillWidth()
    {
        EnterGarage();
        UIProgressBar bar = Get<UIProgressBar>("Canvas/Garage/CarArgument/TopSpeed");
        RectTransform fill = bar.imgFill.rectTransform;

        bar.setValueNoTween(bar.MaxValue * 0.6f);
        Assert.Equal(Color.green, bar.imgFill.color);
        // Full fill width is 200: at 0.6 of MaxValue the width is 0.6 × 200 = 120. The colour is
        // green at 0.6, orange at 0.4 and red at 0.
        Assert.Equal(120, fill.sizeDelta.x, 3);
        bar.setValueNoTween(bar.MaxValue * 0.4f);
        Assert.Equal(new Color(1, 0.5f, 0), bar.imgFill.color);
        bar.setValueNoTween(0);
        Assert.Equal(Color.red, bar.imgFill.color);

        bar.Value = bar.MaxValue;
        EngineHost.RunFrames(9);
        // Value tweens linearly at 200 / maxDuration per second, so after nine frames the width
        // matches ten frame times of growth; after one more second it reaches the full 200.
        Assert.Equal(200 / bar.maxDuration * 10 * EngineHost.FrameTime, fill.sizeDelta.x, 1);
        Wait(1);
        Assert.Equal(200, fill.sizeDelta.x, 3);
    }

    [Fact]
    public void DragRotateRaisesASlowSpeedToTheMinimumAndReleasesAtTheAverageDragSpeed()
    {
        EnterGarage();
        Rigidbody body = Get<Rigidbody>("GarageRoot/CarRoot");
        body.angularVelocity = new Vector3(0, -0.1f, 0);
        EngineHost.RunFrames(1);
        // A spin slower than 0.3 is raised to 0.3 with its sign kept, zero becomes +0.3, and a
        // faster spin such as -2 is left alone.
        Assert.Equal(new Vector3(0, -0.3f, 0), body.angularVelocity);
        body.angularVelocity = Vector3.zero;
        EngineHost.RunFrames(1);
        Assert.Equal(new Vector3(0, 0.3f, 0), body.angularVelocity);
        body.angularVelocity = new Vector3(0, -2, 0);
        EngineHost.RunFrames(1);
        Assert.Equal(-2, body.angularVelocity.y);

        EventTrigger region = Get<EventTrigger>("Canvas/Garage/DragRegion");
        region.OnBeginDrag(new PointerEventData(null));
        EngineHost.RunFrames(1);
        region.OnDrag(new PointerEventData(null) { delta = new Vector2(-100, 0) });
        region.OnDrag(new PointerEventData(null) { delta = new Vector2(-10, 0) });
        EngineHost.RunFrames(2);
        region.OnDrag(new PointerEventData(null) { delta = new Vector2(-50, 0) });
        region.OnEndDrag(new PointerEventData(null));

        // The release speed is the mean of two sampled drag speeds, converted by Deg2Rad and
        // compared to one decimal place.
        float average = (30 / 0.02f + 15 / 0.04f) / 2;
        Assert.Equal(average * Mathf.Deg2Rad, body.angularVelocity.y, 1);
    }

    [Fact]
    public void CircleQueueOverwritesItsOldestItemWhenFullAndPopsOldestFirst()
    {
        // Capacity 3: pushing 1 to 4 overwrites 1, so index 0 is the oldest item 2, the tail is 4,
        // and pops return 2, 3, 4.
        var queue = new CircleQueue<int>(3);
        for (int i = 1; i <= 4; i++)
            queue.Push(i);

        Assert.Equal(3, queue.Count);
        Assert.Equal(2, queue[0]);
        Assert.Equal(4, queue.TailValue);
        Assert.Equal(new[] { 2, 3, 4 }, new[] { queue.Pop(), queue.Pop(), queue.Pop() });
        // Pop(out) returns false once the queue is empty.
        Assert.False(queue.Pop(out _));
    }

    [Fact]
    public void ADialogWithAnimationPhasesWaitsForTheirEndEventsAndOneWithoutHidesAtOnce()
    {
        NoticeDlg dlg = Get<NoticeDlg>("Canvas/NoticeDlg");
        GameObject animated = new GameObject("Anim");
        animated.transform.SetParent(dlg.transform, false);
        animated.AddComponent<Animator>();
        AnimatorControler phases = animated.AddComponent<AnimatorControler>();
        phases.普通动画延时 = -1;
        phases.出场动画延时 = 0;
        phases.最后一个进场动画 = phases.最后一个出场动画 = true;
        // Linking the controller to the dialog makes show and hide wait for its end-of-phase
        // calls.
        phases.界面 = dlg;
        bool shown = false, hidden = false;

        dlg.show(() => shown = true);
        Wait(0.5f);
        // isDelay stays true until the entry-end method is called, and only then does the show
        // callback run.
        Assert.True(dlg.isDelay);
        phases.所有进场动画播放完毕();
        Assert.False(dlg.isDelay);
        Assert.True(shown);

        dlg.hide(() => hidden = true);
        Wait(0.5f);
        // hide sets the Animator State integer to the exit state but keeps the dialog active and
        // the callback pending until the exit-end method is called.
        Assert.Equal((int)AnimatorControler.动画状态.出场状态, animated.GetComponent<Animator>().GetInteger("State"));
        Assert.True(Active("Canvas/NoticeDlg"));
        Assert.True(dlg.isDelay);
        Assert.False(hidden);
        phases.所有出场动画播放完毕();
        Assert.False(Active("Canvas/NoticeDlg"));
        Assert.True(hidden);
        Assert.False(dlg.isShow);

        RankDlg plain = Get<RankDlg>("Canvas/RankDlg");
        bool plainHidden = false;
        plain.show();
        plain.hide(() => plainHidden = true);
        // A dialog without an animation controller deactivates at once and runs its hide callback
        // synchronously.
        Assert.False(Active("Canvas/RankDlg"));
        Assert.True(plainHidden);
    }
}
