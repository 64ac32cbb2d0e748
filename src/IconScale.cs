using UnityEngine;

/// <summary>
/// Sizes its rect as a square: the shortest of screen width, height and PCWidth, times a factor.
/// </summary>
public class IconScale : Scaler
{
    [SerializeField]
    protected float sizeFactor = 1;

    protected RectTransform rect;

    protected override void Rescale()
    {
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }
        float size = Mathf.Min(Screen.width, Screen.height, PCWidth) * sizeFactor;
        rect.sizeDelta = new Vector2(size, size);
    }
}
