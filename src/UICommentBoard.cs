/*
 * Projects a world point onto the canvas each frame, moves the lineEnd element there, and draws a
 * two-point line from lineStart to lineEnd. The camera tagged MainCamera, the root Canvas and the
 * local LineRenderer are looked up once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICommentBoard : MonoBehaviour {

    public Transform lineStart;
    public Transform lineEnd;
    public Transform worldEndpoint;

    private Camera mainCamera;
    private Canvas canvas;
    private LineRenderer lineRenderer;

	// Use this for initialization
	void Start () {
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        canvas = transform.root.GetComponent<Canvas>();
        lineRenderer = GetComponent<LineRenderer>();
    }
	
	// Update is called once per frame
	void Update () {
        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(mainCamera, worldEndpoint.position);

        Vector2 endPos;
        RectTransform canvasTransform = canvas.transform as RectTransform;
        // Converts the screen point into the canvas rectangle's local space through the main
        // camera, and the result becomes lineEnd's local position.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasTransform, screenPos, mainCamera, out endPos);
        RectTransform endRectTransform = lineEnd as RectTransform;
        endRectTransform.localPosition = endPos;

        // Both points are world positions read after lineEnd has moved, so the line follows it in
        // the same frame.
        lineRenderer.SetPosition(0, lineStart.position);
        lineRenderer.SetPosition(1, lineEnd.position);
    }
}
