using UnityEngine;

/// <summary>
/// Controller of a race scene.
/// </summary>
public class RaceScene : MonoBehaviour
{
    public void StartRacing()
    {
        AudioPlayer.instance.playSound(XGlobal.GameSound.RaceStart.ToString());
    }
}
