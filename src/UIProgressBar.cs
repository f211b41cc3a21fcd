/*
 * Shows a value from 0 to MaxValue by setting the width of the fill image's RectTransform, where
 * full width is the image's width at Awake. Setting Value clamps it and converts it to a target
 * width. Only when the width changes does it restart a coroutine that moves the bar at a fixed
 * speed, so an empty-to-full change takes maxDuration. setValueNoTween jumps straight to the width
 * and recolours the fill by ratio.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using XUtils;

public class UIProgressBar : MonoBehaviour
{
    public Image imgFill;

    private RectTransform valueTransform;

    private float maxValue_ = 1f;
    /// <summary>
    /// Changing MaxValue does not resize the bar; the new maximum is used by the next value set.
    /// </summary>
    public float MaxValue
    {
        get
        {
            return maxValue_;
        }
        set
        {
            maxValue_ = value;
        }
    }

    private Coroutine co;

    private float maxSize;

    public float maxDuration = 0.7f;

    private float changeSpeed;

    private float progValue;
    public float Value
    {
        get
        {
            return progValue;
        }
        set
        {
            float oldSize = progSize;
            progValue = Mathf.Clamp(value, 0, maxValue_);
            progSize = valueToSize(progValue);

            if (!Tools.FloatEqual(progSize, oldSize, 0.0001f))
            {
                if (co != null)
                {
                    StopCoroutine(co);
                }
                // On an inactive object no coroutine starts, so the bar keeps its old width.
                if (transform.gameObject.activeInHierarchy)
                {
                    co = StartCoroutine(CoChangeValue());
                }
            }
		}
    }

    
	private IEnumerator CoChangeValue()
    {
        float current = valueTransform.sizeDelta.x;
        while (!Tools.FloatEqual(current, progSize, 0.0001f))
        {
            current = Mathf.MoveTowards(current, progSize, changeSpeed * Time.fixedDeltaTime);
            valueTransform.sizeDelta = new Vector2(current, valueTransform.sizeDelta.y);
            yield return new WaitForFixedUpdate();
        }
    }

    private void Awake()
    {
        valueTransform = imgFill.rectTransform;
        maxSize = imgFill.rectTransform.sizeDelta.x;
		// Chosen so an empty-to-full change takes maxDuration. A fill 200 wide with 0.7 moves
		// about 286 units per second.
		changeSpeed = maxSize / maxDuration;
		// The fill starts empty, because maxSize was 0 before this point and so progSize is still
		// 0.
		valueTransform.sizeDelta = new Vector2(progSize, valueTransform.sizeDelta.y);
	}



    private float progSize;

    private float valueToSize(float value)
    {
        // With maxSize 200 and MaxValue 10, a value of 4 maps to a width of 80.
        return maxSize * value / maxValue_;
    }

    public void setValueNoTween(float value, bool updateColor = false)
    {
        progValue = Mathf.Clamp(value, 0, maxValue_);
        progSize = valueToSize(progValue);
        if (co != null)
        {
            StopCoroutine(co);
        }
        valueTransform.sizeDelta = new Vector2(progSize, valueTransform.sizeDelta.y);

        // A ratio above 0.5 is green, above 0.3 is orange, and anything else is red, so 0.4 gives
        // orange.
        float fillRatio = progValue / maxValue_;
        if (fillRatio > 0.5f)
        {
            imgFill.color = Color.green;
        }
        else if (fillRatio > 0.3f)
        {
            imgFill.color = new Color(1, 0.5f, 0);
        }
        else
        {
            imgFill.color = Color.red;
        }

    }
}
