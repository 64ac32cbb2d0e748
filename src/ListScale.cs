/*
 * Stacks the active children top to bottom in a column, scaling each to a share of a reference
 * width while keeping its aspect ratio. It then sizes this RectTransform to the column's total
 * height.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListScale : Scaler
{
    [SerializeField]
    float initialHeight;
    RectTransform rect;
    [SerializeField]
    private LayoutChildren[] children;
    [SerializeField]
    private float screenScalePercentage = 0.1f;

    public LayoutChildren[] Children {
        get {
            return children;
        }
        set {
            children = value;
        }
    }

    protected override void Rescale()
    {
        if (rect == null)
            rect = GetComponent<RectTransform>();
        // The reference width is the smaller screen side, capped at PCWidth.
        float w = Mathf.Min(Screen.width, Screen.height, PCWidth);
        float ratio = 0;
        float height = 0;
        float spacing = 0;
        // Top padding, e.g. w=1000 and initialHeight 0.05 gives 50.
        height += w * initialHeight;
        for (int i = 0; i < Children.Length; ++i)
        {
            if (Children[i].rect.gameObject.activeSelf)
            {
                spacing = w * Children[i].spacingScalePercentage;
                ratio = Children[i].rect.sizeDelta.y / Children[i].rect.sizeDelta.x;
                Children[i].rect.sizeDelta = new Vector2(w * Children[i].screenScalePercentage, ratio * w * Children[i].screenScalePercentage);
                // The negative y places each child below the previous one.
                Children[i].rect.anchoredPosition = new Vector2(Children[i].xPosOffset * w, -Mathf.Abs(height));
                height += Children[i].rect.sizeDelta.y + spacing;
            }
        }
        // Adds the last active child's spacing once more as bottom padding.
        height += Mathf.Abs(spacing);

        rect.sizeDelta = new Vector2(w * screenScalePercentage, height);
    }
}
