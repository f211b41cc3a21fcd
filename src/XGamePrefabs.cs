using UnityEngine;

/// <summary>
/// Prefabs the garage clones at run time; set in the scene.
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
