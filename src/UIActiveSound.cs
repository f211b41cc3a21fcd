/*
 * Plays one randomly chosen sound from its list each time the object is enabled, either at once or
 * after delayTime seconds when that is positive.
 */
using UnityEngine;

public class UIActiveSound : MonoBehaviour
{
	public string[] activeSoundNames;
	public float delayTime = -1;

	private int randSoundIdx = -1;

	private void OnEnable()
	{
		if (activeSoundNames.Length > 0)
		{
			// With a delay, the random pick happens when the callback runs. It is skipped if the
			// component has been disabled by then.
			if (delayTime > 0)
			{
				DelayInvoke.delayDo(() =>
				{
					if (this.enabled)
					{
						randSoundIdx = Random.Range(0, activeSoundNames.Length);
						AudioPlayer.instance.playSound(activeSoundNames[randSoundIdx]);
					}
				}, delayTime);
			}
			else
			{
				randSoundIdx = Random.Range(0, activeSoundNames.Length);
				AudioPlayer.instance.playSound(activeSoundNames[randSoundIdx]);
			}
		}
	}

	private void OnDisable()
	{
		randSoundIdx = -1;
	}
}
