// A marker the scene builder sets on a full-screen UI mask (Unity sees one by its stretched rect): while
// it is active, the host refuses a tap on anything the mask covers.
using UnityEngine;

public class FullScreenMask : MonoBehaviour
{
}
