// Replacement for GoKit (a tween library for Unity). This is not the original library: a small tween
// runner written for this project, with only the members the game calls. Tweens are linear, run on
// a DontDestroyOnLoad runner's Update and move the target's world position.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>What a tween changes: at most the position (none makes the tween a plain timer).</summary>
public class GoTweenConfig
{
    internal bool hasPosition;
    internal Vector3 endPosition;

    /// <summary>An absolute end position: the game never asks for a relative one (isRelative true).</summary>
    public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        hasPosition = true;
        endPosition = endValue;
        return this;
    }
}

public abstract class AbstractGoTween
{
    internal object target;
}

public class GoTween : AbstractGoTween
{
    private readonly float duration;
    private readonly GoTweenConfig config;
    private readonly Transform transform;
    private readonly Vector3 startPosition;
    private readonly Vector3 endPosition;
    private float elapsed;
    private Action<AbstractGoTween> onComplete;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config ?? new GoTweenConfig();
        transform = target as Transform;
        if (transform != null && this.config.hasPosition)
        {
            startPosition = transform.position;
            endPosition = this.config.endPosition;
        }
    }

    public GoTween setOnCompleteHandler(Action<AbstractGoTween> onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// <summary>Advances by dt; returns false once the tween is over (finished or target destroyed).</summary>
    internal bool step(float dt)
    {
        UnityEngine.Object unityTarget = target as UnityEngine.Object;
        if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
        {
            onComplete = null;
            return false;
        }
        elapsed += dt;
        // The small margin keeps float sums of frame times (50 x 0.02 for 1 s) from missing the end.
        bool done = elapsed + 0.0001f >= duration;
        if (transform != null && config.hasPosition)
            transform.position = done ? endPosition : startPosition + (endPosition - startPosition) * (elapsed / duration);
        return !done;
    }

    /// <summary>Calls the handler of a finished tween (a stopped one has none left).</summary>
    internal void complete()
    {
        if (onComplete != null)
            onComplete(this);
    }
}

/// <summary>Starts and kills tweens; the component is the runner that advances them each frame.</summary>
public class Go : MonoBehaviour
{
    private static Go runner = null;
    private static List<GoTween> tweens = new List<GoTween>();

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("GoKit");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<Go>();
        }
        GoTween tween = new GoTween(target, duration, config);
        tweens.Add(tween);
        return tween;
    }

    public static void killAllTweensWithTarget(object target)
    {
        tweens.RemoveAll(t => ReferenceEquals(t.target, target));
    }

    private void Update()
    {
        // A handler may start or kill tweens, so the list is walked as a copy and killed ones are
        // skipped.
        foreach (GoTween tween in tweens.ToArray())
        {
            if (tweens.Contains(tween) && !tween.step(Time.deltaTime))
            {
                tweens.Remove(tween);
                tween.complete();
            }
        }
    }
}
