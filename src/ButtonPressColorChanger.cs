using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Colours a button's text while it is pressed.
/// </summary>
public class ButtonPressColorChanger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Color normColor;
    public Color pressedColor;
    public TextMeshProUGUI text;

    public void OnPointerDown(PointerEventData eventData)
    {
        text.color = pressedColor;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        text.color = normColor;
    }
}
