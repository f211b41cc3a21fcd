/*
 * Each frame, turns a light-ray mesh about its own up axis toward the main camera and fades its
 * material alpha by viewing angle.
 */
using UnityEngine;

public class CarLightRay : MonoBehaviour
{
	Camera mainCam;
    public AnimationCurve curve;
	public MeshRenderer meshRenderer;
    public float maxAngle = 75;

	// Use this for initialization
	void Start ()
    {
		mainCam = Camera.main;
	}
	
	// Update is called once per frame
	void Update ()
    {
        Vector3 targetDir = mainCam.transform.position - transform.position;
        Vector3 localDir = transform.InverseTransformDirection(targetDir);
        // Dropping the local y component keeps the turn around the local up axis, so the ray never
        // tilts toward the camera.
        localDir.y = 0;
        targetDir = transform.TransformDirection(localDir);

        // Rotates from the current forward to the flattened camera direction and applies that on
        // top of the current rotation.
        transform.rotation = Quaternion.FromToRotation(transform.forward, targetDir) * transform.rotation;
    }

	void FixedUpdate()
	{
		float angle = Vector3.Angle(transform.up, mainCam.transform.forward);
		// The angle is scaled by maxAngle before sampling the curve; for example, 37.5 degrees
		// against 75 samples at 0.5, and angles past 75 give inputs above 1.
		float a = curve.Evaluate(angle / maxAngle);
		Color curColor = meshRenderer.material.color;
		curColor.a = a;
		meshRenderer.material.color = curColor;
	}
}
