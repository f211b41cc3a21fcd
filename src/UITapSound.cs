/*
 * Plays the sound named by tapSoundName through AudioPlayer whenever the object is clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 界面按钮点击后的声音逻辑
/// </summary>
public class UITapSound : MonoBehaviour, IPointerClickHandler {
	public string tapSoundName;

	public void OnPointerClick(PointerEventData eventData){
		AudioPlayer.instance.playSound (tapSoundName);
	}
}
