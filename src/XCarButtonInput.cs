using UnityEngine;

/// <summary>The race's on-screen button input (XInputDevice looks it up); the race is not part of this code.</summary>
public class XCarButtonInput : MonoBehaviour
{
}
