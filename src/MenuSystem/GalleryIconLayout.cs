/*
 * Sizes a grid layout with square cells from the smaller screen dimension, overriding Scaler's
 * Rescale. A widthFactor share of that dimension is split over numCol columns and enlarged by 10%.
 * Spacing comes from spacingFactor, and the height fits numRow rows plus gaps.
 */
using UnityEngine;
using UnityEngine.UI;
namespace MenuSystem
{
    public class GalleryIconLayout : Scaler
    {
        private RectTransform rect;
        private GridLayoutGroup layout;
        [SerializeField]
        private float widthFactor = 0.9f;
        [SerializeField]
        private Vector2 spacingFactor;
        [SerializeField]
        private int numCol = 3;
        [SerializeField]
        private int numRow = 3;
        protected override void Rescale()
        {
            if (rect == null)
            {
                rect = GetComponent<RectTransform>();
            }
            if (layout == null)
            {
                layout = GetComponent<GridLayoutGroup>();
            }
            float screenDim = Mathf.Min(Screen.width, Screen.height) * widthFactor;
            float gapX = Mathf.Min(Screen.width, Screen.height) * spacingFactor.x;
            float gapY = Mathf.Min(Screen.width, Screen.height) * spacingFactor.y;
            // With a smaller dimension of 1000, widthFactor 0.9 and spacing y of 0.05, each cell
            // is 900 / 3 × 1.1 = 330 and the height is 330 × 3 + 50 × 4 = 1190.
            float space = screenDim / numCol * 1.1f;
            rect.sizeDelta = new Vector2(screenDim, space * numRow + gapY * (numRow + 1));
            layout.spacing = new Vector2(gapX, gapY);
            layout.cellSize = new Vector2(space, space);
        }
    }
}
