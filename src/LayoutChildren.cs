using UnityEngine;

/// <summary>
/// One entry ListScale stacks: its size and spacing are fractions of the screen's short side.
/// </summary>
[System.Serializable]
public struct LayoutChildren
{
    public RectTransform rect;
    public float screenScalePercentage;
    public float spacingScalePercentage;
    public float xPosOffset;
}
