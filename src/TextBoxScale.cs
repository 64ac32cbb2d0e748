/*
 * Each rescale starts a coroutine that sizes the box one frame later. Width is widthFactor of the
 * smallest screen measure, also capped by IpadWidth when iPadScale is set, and the text gets 90%
 * of it. Height is the text's preferred height plus one font size, or a derived minimum when that
 * is larger. The text always moves down half a font size.
 */
using System.Collections;
using UnityEngine;

public class TextBoxScale : Scaler
{
	[SerializeField]
	private float widthFactor;

	[SerializeField]
	TMPro.TextMeshProUGUI text;

	[SerializeField]
	float maxHeight;

	[SerializeField]
	float minHeight;

	RectTransform rect;

    public bool iPadScale;

	protected override void Rescale()
	{
		StartCoroutine(DelayedScale());
	}

	IEnumerator DelayedScale()
	{
		yield return null;

		if (rect == null)
		{
			rect = GetComponent<RectTransform>();
		}

		float w = 0f;

        if(iPadScale)
        {
            w = Mathf.Min(Screen.width, Screen.height, PCWidth, IpadWidth) * widthFactor;
        }
        else
        {
            w = Mathf.Min(Screen.width, Screen.height, PCWidth) * widthFactor;
        }

		// The new width is set before preferredHeight is read, and that height depends on the
		// width the text wraps to.
		text.rectTransform.sizeDelta = new Vector2(w * 0.9f, 10f);

		float minimumHeight = 0f;

		if (minHeight != 0 && maxHeight != 0)
		{
			// Example with a minimum of 1080 on a 1920-high screen, minHeight 0.2 and maxHeight
			// 0.1: minH = -1704, maxH = 108, so minimumHeight = 1704-108-162 = 1434.
			float minH = (Screen.height - Mathf.Min(Screen.width, Screen.height, PCWidth) * minHeight) * -1f;
			float maxH = Mathf.Min(Screen.width, Screen.height, PCWidth) * maxHeight;
			minimumHeight = Mathf.Abs(minH) - Mathf.Abs(maxH) - Mathf.Min(Screen.width, Screen.height, PCWidth) * 0.15f;
		}

		float h = text.preferredHeight;

		if (h > minimumHeight)
		{
			rect.sizeDelta = new Vector2(w, h + text.fontSize);
			text.rectTransform.anchoredPosition = new Vector2(0, -text.fontSize * 0.5f);
			text.rectTransform.sizeDelta = new Vector2(w * 0.9f, h);
		}
		else
		{
			rect.sizeDelta = new Vector2(w, minimumHeight);
			text.rectTransform.anchoredPosition = new Vector2(0, -text.fontSize * 0.5f);
			text.rectTransform.sizeDelta = new Vector2(w * 0.9f, minimumHeight);
		}
	}
}
