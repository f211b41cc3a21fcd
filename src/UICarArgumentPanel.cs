/*
 * Holds four progress bars set in the Inspector for other code to fill.
 */
using UnityEngine;

public class UICarArgumentPanel : MonoBehaviour
{
	public UIProgressBar topSpd;
	public UIProgressBar acc;
	public UIProgressBar nosSpd;
	public UIProgressBar handle;
}
