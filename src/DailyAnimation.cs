/*
 * Drives a horizontally sliding panel. The left pointer button drags it, and a click toggles it.
 * Dragging moves the content directly; a release or click computes a distance toward MinX or MaxX
 * and a speed, and DoMove eases the content there. The fields offset, offsetDirection,
 * offsetVelocity and delta carry this state between the callbacks and DoMove, and each new move
 * first stops running coroutines so that only one glide is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DailyAnimation : MonoBehaviour ,IBeginDragHandler, IEndDragHandler , IDragHandler
{
    [SerializeField]
    private RectTransform viewRect;
    [SerializeField]
    private RectTransform m_Content;

    private const int MinX = 30;
    private const int MaxX = 365;

    public float m_DecelerationRate;

    float offset;

    float offsetVelocity;

    Vector2 offsetDirection;

    Vector2 delta;

    Vector2 m_PointerStartLocalCursor;
    Vector2 m_ContentStartPosition;

    bool isOpened;

    public void Open()
    {
        // While the Animation component is still playing, the slide waits 1.5 seconds before it
        // starts.
        if (GetComponent<Animation>().isPlaying)
        {
            StartCoroutine(DelayedDailyLoadedAnimation());
        }
        else
        {
            PlayDailyLoadedAnimation();
        }
    }

    IEnumerator DelayedDailyLoadedAnimation()
    {
        yield return new WaitForSeconds(1.5f);
        PlayDailyLoadedAnimation();
    }

    void PlayDailyLoadedAnimation()
    {
        offsetDirection = new Vector2(1, 0);
        // With the direction fixed at +1, this is the distance to MaxX; at 400 units per second,
        // content at x 165 needs 200/400 = 0.5 s, and never less than 0.1 s.
        offset = offsetDirection.x > 0 ? MaxX - m_Content.anchoredPosition.x : m_Content.anchoredPosition.x - MinX;
        offsetVelocity = 400;
        StopAllCoroutines();
        float duration = Mathf.Max(offset / offsetVelocity, 0.1f);
        StartCoroutine(DoMove(duration));
    }

    public void OnAboutOpenClick()
    {
        AudioUtils.PlayButtonSound();
        // Past the midpoint of 197.5, the panel counts as open and is sent back toward MinX;
        // otherwise it is sent toward MaxX.
        isOpened = m_Content.anchoredPosition.x > (MinX + MaxX) / 2f;
        offset = !isOpened? MaxX - m_Content.anchoredPosition.x : m_Content.anchoredPosition.x - MinX;
        offsetDirection.x = isOpened ? -1 : 1;
        Debug.Log("off " + offset);
        // The speed is at least 330 units per second and at least 2 units per frame, and a fast
        // last drag step raises it.
        offsetVelocity = Mathf.Max(Mathf.Max(delta.magnitude / Time.deltaTime, 2 / Time.deltaTime), 330);
        StopAllCoroutines();
        StartCoroutine(DoMove(Mathf.Max(offset / offsetVelocity, 0.1f)));
    }

    public void OnAboutToggleClick(bool value)
    {
        AudioUtils.PlayButtonSound();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        offset = 0;
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        m_PointerStartLocalCursor = Vector2.zero;
        // The press point is stored in viewRect's local space, so OnDrag can measure the pointer's
        // travel from it.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
        m_ContentStartPosition = m_Content.anchoredPosition;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        // If the last drag step had no horizontal movement, the panel falls back to moving toward
        // MinX.
        offsetDirection = delta.normalized == Vector2.zero ? new Vector2(-1, 0) : delta.normalized;
        offset = offsetDirection.x > 0 ? MaxX - m_Content.anchoredPosition.x : m_Content.anchoredPosition.x - MinX;
        // The speed is clamped to 330..1000; for example, a last step of 10 units at 60 fps gives
        // 600, so 300 units of travel take 0.5 s.
        offsetVelocity = Mathf.Min(Mathf.Max(Mathf.Max(delta.magnitude / Time.deltaTime, 2 / Time.deltaTime), 330), 1000);
        StopAllCoroutines();
        float duration = Mathf.Max(offset / offsetVelocity, 0.1f);
        StartCoroutine(DoMove(duration));
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        StopAllCoroutines();

        Vector2 localCursor;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out localCursor))
            return;
        // Travel is measured from the press point rather than summed per event, so the content
        // follows the pointer; only x is used.
        Vector2 pointerDelta = localCursor - m_PointerStartLocalCursor;

        Vector2 position = m_ContentStartPosition + new Vector2(pointerDelta.x, 0);

        SetContentAnchoredPosition(position);

        delta = new Vector2(eventData.delta.x, 0f);

    }

    protected virtual void SetContentAnchoredPosition(Vector2 position)
    {
        // x is clamped to 35..475 and y is forced to 0.
        if (position != m_Content.anchoredPosition)
        {
            position = new Vector2(Mathf.Clamp(position.x, 35f, 475f), 0);
            m_Content.anchoredPosition = position;
        }
    }

    IEnumerator DoMove(float duration)
    {
        if (duration < 0)
            yield break;
        // The target is the start plus offset in the chosen direction; for example, start 165,
        // offset 200 and direction +1 end at 365.
        Vector2 posOffset = new Vector2(offset * offsetDirection.x, 0);
        Vector2 startPos = m_Content.anchoredPosition;
        float currentTime = 0;

        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            SetContentAnchoredPosition(EaseVector(currentTime, startPos, posOffset, duration));
            yield return null;
        }

    }

    /// <summary>
    /// The eased fraction sin(t/d·π/2) runs from 0 to 1, so half the time covers about 71% of the
    /// distance.
    /// </summary>
    public Vector2 EaseVector(float currentTime, Vector2 startValue, Vector2 changeInValue, float duration)
    {
        return new Vector2(changeInValue.x * Mathf.Sin(currentTime / duration * (Mathf.PI / 2f)) + startValue.x,
        changeInValue.y * Mathf.Sin(currentTime / duration * (Mathf.PI / 2f)) + startValue.y);
    }
}
