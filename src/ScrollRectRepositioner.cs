/*
 * Makes this RectTransform screen-wide and the screen height minus twice scaleFactor of the
 * shorter side and twice offset; on 1080x1920 that is 1920-259.2-40 = 1620.8.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectRepositioner : Scaler
{
	[SerializeField]
	float scaleFactor = 0.12f;

	[SerializeField]
	float offset = 20f;

	RectTransform rect;
	
	protected override void Rescale()
	{
		if (rect == null)
		{
			rect = GetComponent<RectTransform>();
		}
		rect.sizeDelta = new Vector2(Screen.width, Screen.height - Mathf.Min(Screen.width, Screen.height) * scaleFactor * 2 - offset * 2);
	}
}
