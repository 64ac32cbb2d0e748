/*
 * Fires the shared page-flip event on click, for any page-flip listeners.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Audio;
public class MenuPageFlipPlayer : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        EventManager.TriggerEvent("OnPageFlip");
    }
}
