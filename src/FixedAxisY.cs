public class FixedAxisY : UnityEngine.MonoBehaviour {

    UnityEngine.Quaternion identityRotate;

	// Use this for initialization
	void Start () {
        identityRotate = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {
        // Restores the starting world rotation every frame, so rotation from a parent or from
        // physics never shows.
        transform.rotation = identityRotate;
	}
}
