// Stand-in for the TMPro text library (not the real library). No text is rendered; the text's
// preferred size is worked out from its characters, the rect width and the font size.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A font; only its name is kept.</summary>
    public class TMP_FontAsset : ScriptableObject
    {
    }

    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Center = 514
    }

    /// <summary>
    /// Text with a measured size: each character is 0.5 × fontSize wide, each line 1.2 × fontSize
    /// high; rich-text tags are not measured; words wrap at the rect width and '\n' breaks a line.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        const float GlyphWidthFactor = 0.5f;
        const float LineHeightFactor = 1.2f;

        static readonly Regex s_Tags = new Regex("<[^<>]*>");

        string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public float fontSize { get; set; } = 36f;

        public TMP_FontAsset font { get; set; }

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        /// <summary>Height the text needs when wrapped to the current rect width.</summary>
        public float preferredHeight
        {
            get
            {
                float width = rectTransform.rect.width;
                return Measure(m_Text, width > 0f ? width : float.PositiveInfinity).y;
            }
        }

        /// <summary>Width and height of the text without wrapping.</summary>
        public Vector2 GetPreferredValues()
        {
            return Measure(m_Text, float.PositiveInfinity);
        }

        Vector2 Measure(string source, float maxWidth)
        {
            string plain = s_Tags.Replace(source ?? string.Empty, string.Empty);
            if (plain.Length == 0) return Vector2.zero;
            float glyph = fontSize * GlyphWidthFactor;
            int maxChars = float.IsPositiveInfinity(maxWidth) || glyph <= 0f ? int.MaxValue : Mathf.Max(1, (int)(maxWidth / glyph + 0.0001f));
            List<int> lineLengths = new List<int>();
            foreach (string paragraph in plain.Replace("\r", string.Empty).Split('\n'))
            {
                WrapParagraph(paragraph, maxChars, lineLengths);
            }
            int longest = 0;
            foreach (int n in lineLengths) longest = Mathf.Max(longest, n);
            return new Vector2(longest * glyph, lineLengths.Count * fontSize * LineHeightFactor);
        }

        /// <summary>Greedy word wrap; the character count of each line (trailing spaces not counted) is added.</summary>
        static void WrapParagraph(string paragraph, int maxChars, List<int> lineLengths)
        {
            string[] words = paragraph.Split(' ');
            int line = 0;
            bool lineHasWord = false;
            foreach (string word in words)
            {
                if (word.Length == 0)
                {
                    if (lineHasWord) line++;
                    continue;
                }
                int needed = lineHasWord ? line + 1 + word.Length : line + word.Length;
                if (needed <= maxChars)
                {
                    line = needed;
                    lineHasWord = true;
                    continue;
                }
                if (lineHasWord)
                {
                    lineLengths.Add(line);
                    line = 0;
                    lineHasWord = false;
                }
                string rest = word;
                while (rest.Length > maxChars)
                {
                    lineLengths.Add(maxChars);
                    rest = rest.Substring(maxChars);
                }
                line = rest.Length;
                lineHasWord = true;
            }
            lineLengths.Add(line);
        }
    }

    /// <summary>UI text.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
