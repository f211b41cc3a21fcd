using UnityEngine;

/// <summary>
/// Controller of a race scene. The race itself (track, cars, opponents, timing, results) is not part
/// of this code; only the start that the loading screen's tap calls is here.
/// </summary>
public class RaceScene : MonoBehaviour
{
    public void StartRacing()
    {
        AudioPlayer.instance.playSound(XGlobal.GameSound.RaceStart.ToString());
    }
}
