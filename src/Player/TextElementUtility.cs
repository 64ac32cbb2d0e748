/*
 * Static layout helpers for TextElement. Realign anchors the text box to the left or right middle
 * edge according to character location. GetIllustrationHeight sizes an illustration from the
 * screen and the font size.
 */
using Data;
using UnityEngine;
namespace Player
{
    public static class TextElementUtility
    {
        /// <summary>
        /// Realign pivot and anchors after text box position was changed.
        /// </summary>
        /// <param name="textBox"></param>
        /// <param name="location"></param>
        public static void Realign(RectTransform textBox, CharacterLocation location)
        {
            // Middle and Left anchor at the left middle and Right at the right middle. anchorMin
            // and pivot then copy anchorMax, so positions count from that edge. Any other location
            // keeps the current anchorMax.
            switch (location)
            {
                case CharacterLocation.Middle:
                    textBox.anchorMax = new Vector2(0, 0.5f);
                    break;
                case CharacterLocation.Left:
                    textBox.anchorMax = new Vector2(0, 0.5f);
                    break;
                case CharacterLocation.Right:
                    textBox.anchorMax = new Vector2(1, 0.5f);
                    break;
            }
            textBox.anchorMin = textBox.anchorMax;
            textBox.pivot = textBox.anchorMax;
        }

        /// <summary>
        /// Calculate maximum illustration height that is remaining.
        /// </summary>
        /// <param name="fontSize"></param>
        /// <returns></returns>
        public static float GetIllustrationHeight(float fontSize)
        {
            // Example for 1080x1920 and font 25: 92.5 for text, 324 for top and bottom margins and
            // 162 for the bottom box leave 1341.5, which is capped at 972 (0.9 of 1080). On
            // 1920x1080 the same inputs give 501.5.
            float heightSafeArea = fontSize * 3.7f;

            float topOffset = 0.16f;
            float botOffset = 0.14f;
            float bottomTextBox = 0.15f;

            float topAndBotOffset = Mathf.Min(Screen.width, Screen.height) * (topOffset + botOffset);
            float heightTextBox = Mathf.Min(Screen.width, Screen.height) * bottomTextBox;


            float heightToUse = Screen.height - heightSafeArea - topAndBotOffset - heightTextBox;
            float maxHeight = Mathf.Min(Screen.width, Screen.height) * 0.9f;


            return Mathf.Min(heightToUse, maxHeight);

        }
    }
}
