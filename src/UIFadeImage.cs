/*
 * Fades the alpha of the graphic on the same object from start to end each time the object is
 * enabled or Play is called. Play stops any running fade before it starts a new one. The coroutine
 * eases the alpha toward end once per physics step, snaps it exactly to end, and then disables the
 * component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using XUtils;

public class UIFadeImage : MonoBehaviour
{
    public float start;
    public float end=1f;
    public float speed = 10f;

    private float curValue;
    private Coroutine co;
    private MaskableGraphic graph;

    private void Awake()
    {
        graph = GetComponent<MaskableGraphic>();
	}

    private void OnEnable()
    {
        Play();
    }

    public void Play()
    {
        if (co != null) StopCoroutine(co);
        co = StartCoroutine(CoPlay());
    }

	private IEnumerator CoPlay()
    {
        curValue = start;
        while (!Tools.FloatEqual(curValue, end, 0.0001f))
        {
            curValue = iTween.FloatUpdate(curValue, end, speed);
            Color graphColor = graph.color;
            graphColor.a = curValue;
            graph.color = graphColor;
            yield return new WaitForFixedUpdate();
        }
        curValue = end;
		Color c = graph.color;
        c.a = curValue;
        graph.color = c;
        // Because the component is disabled here, enabling it again triggers OnEnable and replays
        // the fade.
        enabled = false;
        co = null;
    }
}
