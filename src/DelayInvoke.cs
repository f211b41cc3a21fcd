using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action once after a delay in game time. delayDo runs it on a runner object that
/// survives scene loads; start is the coroutine body for a caller's own StartCoroutine.
/// </summary>
public class DelayInvoke : MonoBehaviour
{
    static DelayInvoke runner;

    public static void delayDo(Action action, float seconds)
    {
        // A destroyed runner compares equal to null, so it is made again.
        if (runner == null)
        {
            GameObject obj = new GameObject("DelayInvoke");
            DontDestroyOnLoad(obj);
            runner = obj.AddComponent<DelayInvoke>();
        }
        runner.StartCoroutine(start(action, seconds));
    }

    public static IEnumerator start(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
