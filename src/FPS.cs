/*
 * Shows a running frame-rate and heap readout as an IMGUI button, plus two buttons that set the
 * application's target frame rate. Update collects per-frame rates and, once per updateInterval,
 * publishes their average into fpsText, which OnGUI draws at the transform's position.
 */
using UnityEngine;

[AddComponentMenu("FPS")]
[ExecuteInEditMode()]
public class FPS : MonoBehaviour
{
    private Transform trans;
    private Canvas lastCanvas;
    public float updateInterval = 0.5F;
    private float scaleX = 1f;
    private float scaleY = 1f;
    /// <summary>
    /// accum and frames gather samples for the current interval, and timeleft counts down to its
    /// end. timeleft starts at zero, so the first Update publishes a one-frame reading.
    /// </summary>
    private float accum   = 0;
    private int   frames  = 0;
    private float timeleft;
    private string fpsText = " ";

    private const uint MB = 1024 * 1024;

    void Start()
    {
        trans = transform;
        gameObject.SetActive(false);
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Each frame adds its own rate: at deltaTime 0.02 and timeScale 1 it adds 50, and 25 such
        // frames average to 50.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if( timeleft <= 0.0 )
        {
            float fps = accum / frames;
            string text = System.String.Format ("{0:F2}", fps);
            text += " / " + Profiler.usedHeapSize/MB + "MB";
            fpsText = text;

            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }

    void OnGUI()
    {
        if(GUI.Button(new Rect(trans.position.x * scaleX, trans.position.y * scaleY, 90 * scaleX, 35 * scaleY), fpsText)) {
        } else if(GUI.Button(new Rect((trans.position.x + 90) * scaleX, trans.position.y * scaleY, 35 * scaleX, 35 * scaleY), "30")) {
            Application.targetFrameRate = 30;
        } else if(GUI.Button(new Rect((trans.position.x + 90 + 35) * scaleX, trans.position.y * scaleY, 35 * scaleX, 35 * scaleY), "60")) {
            Application.targetFrameRate = 60;
        }
    }
}
