/*
 * Slides a ScrollRect's content horizontally to an item index with a coroutine, and the user
 * starting a drag cancels the slide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollSnapRect : MonoBehaviour, IBeginDragHandler
{
    private float scrollSpeed = 2000f;
    private float timeScroll = 1f;
    private ScrollRect _scrollRect;

    private void Awake()
    {
        _scrollRect = GetComponent<ScrollRect>();
    }

    // Use this for initialization
    private void OnEnable()
    {
    }

    /// <summary>
    /// A speed of 0 means the default of 2000 units per second.
    /// </summary>
    public void SetPosAt(int index, float speed)
    {
        if (speed == 0)
        {
            speed = scrollSpeed;
        }

        if (_scrollRect)
        {
            // Items sit 368 units apart with a 20-unit offset; index 2 gives x -716, and y is
            // kept.
            Vector2 moveTo = new Vector2(-index * 368 + 20, _scrollRect.content.anchoredPosition.y);
            // A new slide replaces the running one.
            StopAllCoroutines();
            StartCoroutine(RunIntoPosAt(moveTo, speed));
        }
    }

    public void OnBeginDrag(PointerEventData data)
    {
        // Stopping the slide here keeps the coroutine from fighting the user's drag.
        StopAllCoroutines();
    }

    private IEnumerator RunIntoPosAt(Vector2 moveTo, float speed)
    {
        // Waits one frame before each step and stops within 0.1 units.
        while (Vector2.Distance(_scrollRect.content.anchoredPosition, moveTo) > 0.1f)
        {
            yield return null;
            _scrollRect.content.anchoredPosition =
                Vector2.MoveTowards(_scrollRect.content.anchoredPosition, moveTo, Time.deltaTime * speed);
        }
    }
}
