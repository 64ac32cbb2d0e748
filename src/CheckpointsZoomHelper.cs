/*
 * Keeps a draggable, zoomable checkpoint panel inside bounds worked out from the screen and the
 * panel's scaled size. The bounds are recomputed on enable, on screen flip, on every zoom step and
 * at each drag start. Dragging moves the panel by the pointer minus the offset captured at drag
 * start. Multi-touch and active accessibility mode block dragging.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CheckpointsZoomHelper : MonoBehaviour, IBeginDragHandler, IDragHandler
{
    private RectTransform rect;

    private PossiblePosition xPos;
    private PossiblePosition yPos;
    private Vector3 offset = Vector2.zero;
    private void OnEnable()
    {
        EventManager.zoomEvent.AddListener(Zoomed);
        UpdatePossiblePositionRange();
        // Starts centred horizontally and at yPos.min, which is the top-aligned position.
        transform.position = new Vector3((xPos.max + xPos.min) * 0.5f, yPos.min, 0);
        EventManager.StartListening("OnScreenFlip", Rescale);
    }
    private void OnDisable()
    {
        EventManager.zoomEvent.RemoveListener(Zoomed);
        EventManager.StopListening("OnScreenFlip", Rescale);
    }
    private void Rescale()
    {
        UpdatePossiblePositionRange();
        transform.position = new Vector3((xPos.max + xPos.min) * 0.5f, yPos.min, 0);
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1 || UAP_AccessibilityManager.IsActive())
        {
            return;
        }

        Vector2 pos = Input.mousePosition;
        pos -= (Vector2)offset;
        transform.position = FixPosition(pos);
    }

    private Vector2 FixPosition(Vector2 curPos)
    {
        return new Vector2()
        {
            x = Mathf.Clamp(curPos.x, xPos.min, xPos.max),
            y = Mathf.Clamp(curPos.y, yPos.min, yPos.max)
        };
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1 || UAP_AccessibilityManager.IsActive())
        {
            return;
        }
        UpdatePossiblePositionRange();
        // Storing where inside the panel the pointer grabbed keeps the panel from jumping its
        // centre to the pointer on the first drag frame.
        offset = Input.mousePosition - transform.position;
    }
    private void Zoomed(bool isZoomed)
    {
        UpdatePossiblePositionRange();
        // Zooming out shrinks the allowed range, so the current position is clamped back inside
        // it; zooming in only widens it.
        if (!isZoomed)
        {
            transform.position = FixPosition(transform.position);
        }
    }

    private void UpdatePossiblePositionRange()
    {
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }
        // Uses only the x scale because zooming always scales x and y equally.
        Vector2 checkPointSize = rect.sizeDelta * transform.localScale.x;
        float dim = Mathf.Min(Screen.width, Screen.height, Scaler.PCWidth);
        // The margin is 16% of the smallest of width, height and Scaler.PCWidth.
        float offset = dim * 0.16f;
        float vMaxOffsetY = Screen.height - offset * 2;
        float diff = Mathf.Abs(checkPointSize.x - Screen.width);
        // Example with screen width 1000: a 600-wide panel gives a centre range of 300..700,
        // keeping it fully on screen. A 1400-wide panel gives 300..700 as well, so it can slide
        // until either edge meets the screen edge.
        if (checkPointSize.x < Screen.width)
        {
            xPos.min = checkPointSize.x * 0.5f;
            xPos.max = xPos.min + diff;
        }
        else
        {
            xPos.min = Screen.width * 0.5f - diff * 0.5f;
            xPos.max = Screen.width * 0.5f + diff * 0.5f;
        }
        // If the panel fits vertically, min equals max and it is pinned to the top minus the
        // margin. Otherwise, with height 1000, margin 100 and panel 1200, the range is 300..700,
        // so min stays below max.
        if (checkPointSize.y < vMaxOffsetY)
        {
            yPos.min = Screen.height - checkPointSize.y * 0.5f - offset;
            yPos.max = Screen.height - checkPointSize.y * 0.5f - offset;
        }
        else
        {
            yPos.min = Screen.height - checkPointSize.y * 0.5f - offset;
            yPos.max = checkPointSize.y * 0.5f + offset;
        }
    }
}
