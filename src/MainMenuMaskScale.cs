/*
 * Sizes this RectTransform to the full screen width and to the screen height minus a top and a
 * bottom band. Both bands are fractions of the smallest of screen width, screen height and
 * Scaler.PCWidth. It resizes on enable and on every "RescaleMask" event, then scrolls any linked
 * ScrollRect to the top.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuMaskScale : MonoBehaviour
{
    [SerializeField]
    float offsetTop = 0.13f;

    [SerializeField]
    float offsetBot = 0.13f;

    RectTransform rect;

    [SerializeField] private ScrollRect scrollRect;

    public float OffsetTop { get => offsetTop; set => offsetTop = value; }
    public float OffsetBot { get => offsetBot; set => offsetBot = value; }

    private void OnEnable()
    {
        EventManager.StartListening("RescaleMask", Rescale);
        Rescale();
    }

    private void OnDisable()
    {
        EventManager.StopListening("RescaleMask", Rescale);
    }

    public void Rescale()
    {
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }

        // Example: on a 1080x1920 screen the minimum is 1080, so the default 0.13 gives bands of
        // 140.4 and a height of 1639.2.
        float top = Mathf.Min(Screen.width, Screen.height, Scaler.PCWidth) * OffsetTop;
        float bot = Mathf.Min(Screen.width, Screen.height, Scaler.PCWidth) * OffsetBot;

        rect.anchoredPosition = new Vector2(0, bot);
        rect.sizeDelta = new Vector2(Screen.width, Screen.height - bot - top);

        if (scrollRect != null)
        {
            scrollRect.verticalNormalizedPosition = 1;
        }
    }
}
