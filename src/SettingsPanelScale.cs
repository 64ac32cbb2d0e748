/*
 * After IconScale's rescale, widens each button to rect's width while keeping that button's own
 * aspect ratio. The buttons are then stacked downward: the first sits at zero and each later one
 * at the previous y minus the previous height.
 */
using UnityEngine;

public class SettingsPanelScale : IconScale
{
    public RectTransform[] buttons;

    protected override void Rescale()
    {
        base.Rescale();

        for(int i = 0; i < buttons.Length; i++)
        {
            float aspect = buttons[i].sizeDelta.y / buttons[i].sizeDelta.x;

            // Example: a 200x50 button on a 400-wide rect becomes 400x100.
            float height = rect.sizeDelta.x * aspect;

            buttons[i].sizeDelta = new Vector2(rect.sizeDelta.x, height);
            
            if(i > 0)
            {
                buttons[i].anchoredPosition = new Vector2(0, buttons[i - 1].anchoredPosition.y - buttons[i - 1].sizeDelta.y);
            }
            else
            {
                buttons[i].anchoredPosition = Vector2.zero;
            }
        }
    }
}
