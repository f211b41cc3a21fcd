using UnityEngine;

/// <summary>
/// The race scene's camera; UILoading plays the load-complete sound under it.
/// </summary>
public class XCarCamera : MonoBehaviour
{
    public static XCarCamera instance;

    void Awake()
    {
        instance = this;
    }
}
