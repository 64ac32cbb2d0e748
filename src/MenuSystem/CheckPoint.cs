/*
 * Sizes and places checkpoint icons and connecting lines on a grid. The grid is measured from the
 * smallest of screen width, screen height and Scaler.IpadWidth, and is redone on every screen
 * flip. Icons get a square size and an anchored position from their cell (x, y); lines spanning x
 * by y cells get only a size. Four icons fit across between the margins and slider, with gaps of
 * 0.7 icon widths.
 */
using UnityEngine;
using UnityEngine.Events;
namespace MenuSystem
{
    /// <summary>
    /// Helper class to place or rescale checkponts
    /// Attach to checkpoint panel object
    /// </summary>
    public class CheckPoint : MonoBehaviour
    {
        private RectTransform rect;
        [SerializeField]
        private float iconSizeFactor;

        [SerializeField]
        private int x;
        [SerializeField]
        private int y;
        [SerializeField]
        private bool isLine;
        /// <summary>
        /// Layout constants; all except the icon count are fractions of the reference dimension.
        /// </summary>
        private int numIconHorizontal = 4;
        private float gapSize = 0.7f;
        private float sliderWidth = 0.02f;
        private float offsetFromTop = 0.03f;

        private void OnEnable()
        {
            EventManager.StartListening("OnScreenFlip", Rescale);
            Rescale();
        }
        private void OnDisable()
        {
            EventManager.StopListening("OnScreenFlip", Rescale);
        }
        /// <summary>
        /// Rescales to make checkpoints of same size
        /// </summary>
        public void Rescale()
        {
            if (rect == null)
            {
                rect = GetComponent<RectTransform>();
            }
            if (isLine)
            {
                // Capping at IpadWidth keeps large screens from growing checkpoints past that
                // reference size.
                float dim = Mathf.Min(Screen.width, Screen.height, Scaler.IpadWidth);
                float unitSize = dim * GetLineSizeFactor();
                float middleSize = dim * GetIconSizeFactor();
                float x = unitSize;
                float y = unitSize;
                if (this.x > 1)
                {
                    // A line x cells long covers x gaps and x-1 icons. With dim 1000 and x=3: 3 ×
                    // 103.9 + 2 × 148.4 ≈ 608.5.
                    x = unitSize * this.x + (this.x - 1) * middleSize;
                }
                if (this.y > 1)
                {
                    y = unitSize * this.y + (this.y - 1) * middleSize;
                }
                rect.sizeDelta = new Vector2(x, y);
            }
            else
            {
                float dim = Mathf.Min(Screen.width, Screen.height, Scaler.IpadWidth);
                float middleSize = dim * GetIconSizeFactor();
                rect.sizeDelta = new Vector2(middleSize, middleSize);
                rect.anchoredPosition = GetIconPosition(x, y, dim);
            }


        }
        /// <summary>
        /// Calculate position of icon based on X Y and screensize
        /// </summary>
        /// <param name="x">X position</param>
        /// <param name="y">Y position</param>
        /// <param name="screenSize">Size of the screen, used as reference for size calculation</param>
        private Vector2 GetIconPosition(int x, int y, float screenSize)
        {
            // With dim 1000, cell (2,1) gives x = 30 + 2 × 148.4 + 2 × 103.9 ≈ 534.6 and y = -30 +
            // 148.4 + 103.9 ≈ 222.3.
            float unitSize = GetLineSizeFactor() * screenSize;
            float middleSize = GetIconSizeFactor() * screenSize;
            return new Vector2()
            {
                x = (offsetFromTop * screenSize) + (x * middleSize) + (x * unitSize),
                y = (-offsetFromTop * screenSize) + y * middleSize + (y * unitSize)
            };
        }

        private float GetLineSizeFactor()
        {
            return gapSize * GetIconSizeFactor();
        }

        private float GetIconSizeFactor()
        {
            // Usable width is 1 - 0.02 - 0.075 = 0.905, divided by 4 + 0.7 × 3 = 6.1, so the icon
            // factor is about 0.1484 and the gap factor about 0.1039.
            float sizeLimit = 1 - sliderWidth - (offsetFromTop * 2.5f);
            return sizeLimit / (numIconHorizontal + gapSize * (numIconHorizontal - 1));
        }
    }
}
