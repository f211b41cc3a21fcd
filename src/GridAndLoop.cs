using UnityEngine;

/// <summary>
/// Loops its children over maxIndex entries: child i shows real index (offset + i) mod maxIndex.
/// </summary>
public class GridAndLoop : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject item, int index, int realIndex);

    public event OnInitializeItem onInitializeItem;

    public int maxIndex;

    private int offset;

    /// <summary>
    /// UISelectLevel enables this before it adds its handler, so the first hand-over comes in Start.
    /// </summary>
    void Start()
    {
        scroll(0);
    }

    void OnEnable()
    {
        scroll(0);
    }

    /// <summary>
    /// Moves the list by step entries and hands every child its new real index.
    /// </summary>
    public void scroll(int step)
    {
        if (maxIndex <= 0)
        {
            return;
        }
        offset = ((offset + step) % maxIndex + maxIndex) % maxIndex;
        if (onInitializeItem == null)
        {
            return;
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            onInitializeItem(transform.GetChild(i).gameObject, i, (offset + i) % maxIndex);
        }
    }
}
