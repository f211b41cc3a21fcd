// Replacement for iTween (a tween library for Unity). This is not the original library: a small
// version written for this project, with only the members the game calls. RotateTo runs on an
// iTween component on the target object; a new RotateTo replaces the running one.
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Vector3 from;
    private Vector3 to;
    private float time;
    private float elapsed;

    /// <summary>One frame's eased step from current towards target.</summary>
    public static float FloatUpdate(float current, float target, float speed)
    {
        return current + (target - current) * speed * Time.deltaTime;
    }

    /// <summary>Turns the object's local rotation to the given Euler angles over time seconds.</summary>
    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        iTween tween = target.GetComponent<iTween>();
        if (tween == null)
            tween = target.AddComponent<iTween>();
        tween.from = target.transform.localEulerAngles;
        // Each axis turns the short way round.
        tween.to = new Vector3(tween.from.x + shortest(tween.from.x, rotation.x),
            tween.from.y + shortest(tween.from.y, rotation.y), tween.from.z + shortest(tween.from.z, rotation.z));
        tween.time = time;
        tween.elapsed = 0;
        tween.enabled = true;
    }

    private static float shortest(float from, float to)
    {
        float delta = (to - from) % 360f;
        if (delta > 180f)
            delta -= 360f;
        else if (delta < -180f)
            delta += 360f;
        return delta;
    }

    private void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed + 0.0001f >= time)
        {
            transform.localEulerAngles = to;
            enabled = false;
            return;
        }
        transform.localEulerAngles = from + (to - from) * (elapsed / time);
    }
}
