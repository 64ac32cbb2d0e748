/*
 * Sets this panel's size from the screen, choosing per axis among three sources: a factor of the
 * longer or shorter screen side, a factor of the current side, or the size already set. It then
 * scrolls a ScrollRect found on this object or a parent back to its top.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPanelScale : Scaler
{
    [SerializeField] protected float heightFactor = 1;
    [SerializeField] protected float widthFactor = 1;

    protected RectTransform rect;
    protected ScrollRect scrollRect;
    
    public bool scaleHeight = true;
    public bool scaleWidth = true;
    public bool hasMaxWidth = true;
    public bool hasMaxHeight = true;

    private void Awake()
    {
        rect = GetComponent<RectTransform>();

        scrollRect = GetComponentInParent<ScrollRect>();
        if (scrollRect == null)
        {
            scrollRect = GetComponent<ScrollRect>();
        }
    }

    protected override void Rescale()
    {
        // By default height follows the longer side and width the shorter, whatever the
        // orientation. Example: 1080x1920 or 1920x1080 with factors of 1 both give 1080 wide and
        // 1920 high.
        float height = Mathf.Max(Screen.width, Screen.height) * heightFactor;
        float width = Mathf.Min(Screen.width, Screen.height) * widthFactor;

        if(!hasMaxWidth)
        {
            width = Screen.width * widthFactor;
        }

        if(!hasMaxHeight)
        {
            height = Screen.height * heightFactor;
        }

        // The scale flags come last, so on their axis they override the hasMax choices and keep
        // the current size.
        if(!scaleWidth)
        {
            width = rect.sizeDelta.x;
        }

        if(!scaleHeight)
        {
            height = rect.sizeDelta.y;
        }

        rect.sizeDelta = new Vector2(width, height);
        
        // If Awake found no ScrollRect, this retry checks only the direct parent and then this
        // object.
        if(scrollRect == null)
        {
            scrollRect = transform.parent.GetComponent<ScrollRect>();
            if (scrollRect == null)
            {
                scrollRect = GetComponent<ScrollRect>();
            }
        }

        if (scrollRect != null)
        {
            scrollRect.verticalNormalizedPosition = 1;
        }
    }
}
