/*
 * Shifts the car once at start so that centerAxis sits at the parent's origin, then disables
 * itself. For example, an axis at local (0,0,1.2) moves the car by (0,0,-1.2); the renderer and
 * light fields are not used here.
 */
using UnityEngine;

public class CarInGarage:MonoBehaviour
{
    public MeshRenderer bodyRenderer;
    public MeshRenderer frontLightGlass;
    public Transform centerAxis;
    public LensFlare frontLightL;
    public LensFlare frontLightR;
    public LensFlare tailLightL;
    public LensFlare tailLightR;

    void Start()
    {
        transform.localPosition -= centerAxis.localPosition;
        enabled = false;
    }
}
