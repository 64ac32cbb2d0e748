/*
 * Each time Scaler calls Rescale, this lowers the RectTransform's top edge by scalePercentage of
 * the smallest of screen width, screen height and PCWidth.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaskScale : Scaler
{
    [SerializeField]
    float scalePercentage = 0.155f;

    RectTransform rect;
    Vector2 referenceOverlaySize = new Vector2(100, 100);

    protected override void Rescale()
    {
        float scale = Mathf.Min(Screen.width, Screen.height, PCWidth) * scalePercentage;

        // With the 100x100 reference the aspect is 1, so bot equals scale.
        float aspect = referenceOverlaySize.y / referenceOverlaySize.x;

        float bot = scale * aspect;

        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }

        rect.offsetMax = new Vector2(0, -bot);
    }
}
