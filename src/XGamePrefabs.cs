using UnityEngine;

/// <summary>
/// Prefabs cloned at run time.
/// </summary>
public class XGamePrefabs : MonoBehaviour
{
    public static XGamePrefabs instance;

    public GameObject uiMatchListItem;
    public GameObject uiPaintListItem;

    void Awake()
    {
        instance = this;
    }
}
