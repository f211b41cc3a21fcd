using UnityEngine;

/// <summary>
/// On-screen button input of the race.
/// </summary>
public class XCarButtonInput : MonoBehaviour
{
}
