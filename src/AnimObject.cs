/*
 * Animates one UI piece. SetInitialPosition places it and adds a random rotation, then
 * MoveToPosition starts a coroutine that glides it to a target over a random 0.7–1.3 seconds.
 * Position and angle follow a sine ease-out, fast at first and slowing to a stop. When it
 * finishes, the piece becomes its parent's first child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimObject: MonoBehaviour
{
    RectTransform rectTransform;

    void Awake ()
    {
        // The cast needs a RectTransform on this object; a plain Transform makes it throw
        // InvalidCastException.
        rectTransform = (RectTransform)transform;
    }

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    public void SetInitialPosition(Vector2 position)
    {
        rectTransform.anchoredPosition = position;
        rectTransform.Rotate(0, 0, Random.Range(0, 360));
    }

    public void MoveToPosition(Vector2 position)
    {
        StartCoroutine(DoMove(Random.Range(0.7f, 1.3f), position));
    }

    private IEnumerator DoMove(float duration, Vector2 target)
    {
        if (duration < 0.05f)
            yield break;
        Vector2 startPos = rectTransform.anchoredPosition;
        Vector2 posOffset = target - startPos;
        float startAngle = rectTransform.rotation.eulerAngles.z;
        // Either branch ends the turn at an upright angle: -startAngle turns back to 0, and 360 -
        // startAngle turns forward a full circle; for example, a start of 90 ends at 0 or at 360.
        float offsetAngle = Random.Range(0, 2) == 1 ? -startAngle : 360 - startAngle;
        float currentTime = 0;
        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            currentTime = Mathf.Min(currentTime, duration);
            rectTransform.anchoredPosition = EaseVector(currentTime, startPos, posOffset, duration);
            rectTransform.rotation = Quaternion.Euler(0, 0, EaseFloat(currentTime, startAngle, offsetAngle, duration));
            yield return null;
        }
        rectTransform.SetSiblingIndex(0);
    }

    public Vector2 EaseVector(float currentTime, Vector2 startValue, Vector2 changeInValue, float duration)
    {
        return new Vector2(changeInValue.x * Mathf.Sin(currentTime / duration * (Mathf.PI / 2f)) + startValue.x,
            changeInValue.y * Mathf.Sin(currentTime / duration * (Mathf.PI / 2f)) + startValue.y);
    }

    public float EaseFloat(float currentTime, float startValue, float changeInValue, float duration)
    {
        return changeInValue * Mathf.Sin(currentTime / duration * (Mathf.PI / 2f)) + startValue;
    }
}
