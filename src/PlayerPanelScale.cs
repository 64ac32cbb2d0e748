/*
 * Sets the player panel's height to percentage of the smallest of screen width, screen height and
 * PCWidth, enlarged by the empty-space fraction. Width is that height times aspectRatio, but never
 * narrower than the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerPanelScale : Scaler
{
    [SerializeField]
    float percentage = 0.15f;

    [SerializeField]
    float percentageOfEmptySpace = 0.421875f;

    [SerializeField]
    float aspectRatio = 8f;

    RectTransform rect;

    protected override void Rescale()
    {
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }

        float scale = Mathf.Min(Screen.width, Screen.height, PCWidth) * percentage;

        // Example: a minimum of 1080 gives 162, which divided by 0.578125 is about 280.2, for a
        // width of about 2241.7.
        scale /= 1f - percentageOfEmptySpace;

        float width = scale * aspectRatio;

        if (width < Screen.width)
        {
            width = Screen.width;
        }

        rect.sizeDelta = new Vector2(width, scale);
    }
}
