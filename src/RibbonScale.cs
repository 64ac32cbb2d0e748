/*
 * Sizes a ribbon to its text. Width is 1.5 times the text's preferred width, but at least
 * defaultWidthFactor of the smallest of screen width, screen height and PCWidth; height is a
 * quarter of that minimum width.
 */
using UnityEngine;

public class RibbonScale : Scaler
{
	[SerializeField]
	TMPro.TextMeshProUGUI text;

	[SerializeField]
	bool ignoreFontSettings;

	[SerializeField]
	bool overrideFontSize;

	[SerializeField]
	float overridenFontSize;

	RectTransform rect;

	[SerializeField]
	float defaultWidthFactor = 0.57f;

	protected override void Rescale()
	{
		float fontSize = FontScaler.GetFontSize(ignoreFontSettings, overrideFontSize, overridenFontSize);

		// The font size is applied before GetPreferredValues, so the measured width uses it.
		text.fontSize = fontSize;

		float width = text.GetPreferredValues().x * 1.5f;

		if (rect == null)
		{
			rect = GetComponent<RectTransform>();
		}

		float minSize = Mathf.Min(Screen.width, Screen.height, PCWidth);
		float s = minSize * defaultWidthFactor;
		float targetHeight = s * 0.25f;

		rect.sizeDelta = new Vector2(Mathf.Max(s, width), targetHeight);
	}
}
