// Stand-in for Unity Standard Assets' Blur image effect. This is not the original asset: nothing is
// rendered, the component only keeps the state (enabled) that the game sets.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
    }
}
