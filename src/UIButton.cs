/*
 * Forwards pointer clicks to its onClick event and passes itself, so listeners can read its
 * inherited bindData.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButton : UIDataCart, IPointerClickHandler
{
	public delegate void ClickDelegate(UIButton button);

	public event ClickDelegate onClick;

	public virtual void OnPointerClick(PointerEventData eventData)
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}
}
