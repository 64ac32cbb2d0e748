/*
 * Raises the PlayButtonSound event on every pointer press over this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonSoundPlayer : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        EventManager.TriggerEvent("PlayButtonSound");
    }
}
