/*
 * Fits a slider between two arrow-sized and two pause-sized spaces and six offsets, all fractions
 * of the smallest of screen width, screen height and PCWidth. Height comes from the arrow size
 * through defaultRatio. The handle is that height plus one offset, the handle area is inset by
 * half a handle on each side, and the fill area shares the right inset but starts a quarter handle
 * in.
 */
using UnityEngine;

public class PlayerSliderScale : Scaler
{
    [SerializeField]
    float arrowScalePercentage = 0.1f;

    [SerializeField]
    float offsetPercentage = 0.01f;

    [SerializeField]
    float pauseButtonPercentage = 0.07f;

    [SerializeField]
    Vector2 defaultRatio = new Vector2(232, 135);

    [SerializeField]
    RectTransform handle;

    [SerializeField]
    RectTransform handleArea;

    [SerializeField]
    RectTransform fillArea;

    RectTransform rect;

    protected override void Rescale()
    {
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }

        float minimum = Mathf.Min(Screen.width, Screen.height, PCWidth);
        float arrowSize = minimum * arrowScalePercentage;
        float pauseSize = minimum * pauseButtonPercentage;
        float offset = minimum * offsetPercentage;

        float width = Screen.width - arrowSize * 2f - pauseSize * 2f - offset * 6f;

        // Example with a minimum of 1080 on a 1080-wide screen: arrow 108, pause 75.6, offset
        // 10.8, scale 135/232*108 ≈ 62.8, handle ≈ 73.6, and width 1080-216-151.2-64.8 = 648.
        float scale = defaultRatio.y / defaultRatio.x * arrowSize;

        handle.sizeDelta = new Vector2(scale + offset, scale + offset);

        handleArea.offsetMax = new Vector2(handle.sizeDelta.x * -0.5f, 0);
        handleArea.offsetMin = new Vector2(handle.sizeDelta.x * 0.5f, 0);

        fillArea.offsetMax = handleArea.offsetMax;
        fillArea.offsetMin = new Vector2(handle.sizeDelta.x * 0.25f, 0);

        rect.sizeDelta = new Vector2(width, scale);
    }
}
