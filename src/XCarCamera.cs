using UnityEngine;

/// <summary>
/// Camera of a race scene.
/// </summary>
public class XCarCamera : MonoBehaviour
{
    public static XCarCamera instance;

    void Awake()
    {
        instance = this;
    }
}
