using UnityEngine;

/// <summary>
/// Loops its children over maxIndex entries as the list scrolls sideways.
/// </summary>
public class GridAndLoop : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject item, int index, int realIndex);

    public event OnInitializeItem onInitializeItem;

    public int maxIndex;

    public float cellWidth;

    private int firstIndex;

    void Update()
    {
        RectTransform content = (RectTransform)transform;
        int last = content.childCount - 1;
        // Once the content has moved a whole cell, the slot that left one end goes to the other end.
        while (content.anchoredPosition.x <= -cellWidth)
        {
            firstIndex = (firstIndex + 1) % maxIndex;
            moveSlot(content, 0, last, (firstIndex + last) % maxIndex, cellWidth);
        }
        while (content.anchoredPosition.x >= cellWidth)
        {
            firstIndex = (firstIndex + maxIndex - 1) % maxIndex;
            moveSlot(content, last, 0, firstIndex, -cellWidth);
        }
    }

    private void moveSlot(RectTransform content, int from, int to, int realIndex, float back)
    {
        Transform slot = content.GetChild(from);
        slot.SetSiblingIndex(to);
        for (int i = 0, len = content.childCount; i < len; i++)
        {
            RectTransform child = (RectTransform)content.GetChild(i);
            child.anchoredPosition = new Vector2(i * cellWidth, child.anchoredPosition.y);
        }
        content.anchoredPosition = new Vector2(content.anchoredPosition.x + back, content.anchoredPosition.y);
        if (onInitializeItem != null)
        {
            onInitializeItem(slot.gameObject, to, realIndex);
        }
    }
}
