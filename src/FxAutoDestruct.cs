/*
 * Polls the attached particle system every half second. Once it and its children have no live
 * particles, it destroys, deactivates or stops it according to finishAction.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// @brief 用于heavyAction的自动消失效果
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class FxAutoDestruct : MonoBehaviour
{
    public enum ActionWhenFinish
    {
        Destroy,
        Deactivate,
        Stop
    }

    public ActionWhenFinish finishAction;

    void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive ()
    {
        while(true) {
            // Waiting before the first check gives the system time to start emitting.
            yield return new WaitForSeconds(0.5f);
#pragma warning disable CS0618 // 类型或成员已过时
            if(!this.GetComponent<ParticleSystem>().IsAlive(true)) {
#pragma warning restore CS0618 // 类型或成员已过时
                switch (finishAction) {
                    case ActionWhenFinish.Destroy:
                        Destroy (gameObject);
                        break;
                    case ActionWhenFinish.Deactivate:
                        gameObject.SetActive (false);
                        break;
                    case ActionWhenFinish.Stop:
                        GetComponent<ParticleSystem>().Stop ();
                        break;
                }
                // Ends the coroutine after acting; a deactivated object restarts the polling
                // through OnEnable when it is enabled again.
                break;
            }
        }
    }
}
