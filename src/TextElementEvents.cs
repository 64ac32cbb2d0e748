/*
 * Lets a text cell both scroll and be tapped. Drag and scroll events are passed to the ScrollRect
 * three parents up, while pointer down and up drive press, release and click on the parent's
 * TextElement. A tap counts as a click only if the pointer moved less than the drag threshold
 * since it went down.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TextElementEvents : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler, IPointerDownHandler, IPointerUpHandler
{
    ScrollRect scrollRect;
    Player.TextElement element;
    /// <summary>
    /// Sum of drag delta lengths, in pixels, since the last pointer down.
    /// </summary>
    float moveDelta; // for detecion if player moved a certain amount or just clicked a spot

    //Forwards event to scroll view
    public ScrollRect ScrollRect
    {
        get
        {
            if (scrollRect == null)
            {
                // Looked up once and cached; a null result is looked up again on the next access.
                scrollRect = transform.parent.parent.parent.GetComponent<ScrollRect>();
            }
            return scrollRect;
        }
    }

    public Player.TextElement Element
    {
        get
        {
            if (element == null)
            {
                element = transform.parent.GetComponent<Player.TextElement>();
            }
            return element;
        }
    }


    public void OnBeginDrag(PointerEventData eventData)
    {
        ScrollRect.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        ScrollRect.OnDrag(eventData);
        // Example: drags of 3 and 4 pixels add up to 7, so with a threshold of 10 the release
        // still counts as a click.
        moveDelta += eventData.delta.magnitude;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        ScrollRect.OnEndDrag(eventData);
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        ScrollRect.OnInitializePotentialDrag(eventData);
    }

    public void OnScroll(PointerEventData eventData)
    {
        ScrollRect.OnScroll(eventData);
    }

    /// <summary>
    /// Darken element sprite
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        // Resetting here makes each press measure its own movement only.
        moveDelta = 0;
        Element.OnPress();
    }
    /// <summary>
    /// Go to next node
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (moveDelta < DragThresholdManager.dragThreshold)
        {
            Element.Click();
        }
        // Release always restores the normal look, whether or not it clicked.
        Element.OnRelease();
    }
}
