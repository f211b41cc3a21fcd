using UnityEngine;

/// <summary>
/// Both Unity callbacks are empty.
/// </summary>
public class UICarTitle : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
	}

	// Update is called once per frame
	void Update()
    {
	}
}
