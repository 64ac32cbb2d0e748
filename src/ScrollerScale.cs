/*
 * Sizes a thin vertical strip to 2.5% of the smallest of screen width, screen height and PCWidth.
 * Its height is the screen height minus top and bottom bands taken from the same minimum, and it
 * is shifted left by half its width. It resizes on enable and on every "RescaleMask" event.
 */
using UnityEngine;

public class ScrollerScale : MonoBehaviour
{
    [SerializeField]
    float offsetTop = 0.18f;

    [SerializeField]
    float offsetBot = 0.14f;

    RectTransform rect;

    private void OnEnable()
    {
        EventManager.StartListening("RescaleMask", Rescale);
        Rescale();
    }

    private void OnDisable()
    {
        EventManager.StopListening("RescaleMask", Rescale);
    }

    void Rescale()
    {
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }

        // Example: a minimum of 1080 gives a width of 27, and bands of 194.4 and 151.2.
        float width = Mathf.Min(Screen.width, Screen.height, Scaler.PCWidth) * 0.025f;
        float top = Mathf.Min(Screen.width, Screen.height, Scaler.PCWidth) * offsetTop;
        float bot = Mathf.Min(Screen.width, Screen.height, Scaler.PCWidth) * offsetBot;

        rect.anchoredPosition = new Vector2(-width * 0.5f, 0);
        rect.sizeDelta = new Vector2(width, Screen.height - bot - top);
    }
}
