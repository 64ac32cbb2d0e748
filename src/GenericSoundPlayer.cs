/*
 * Broadcasts this object's configured sound name and volume type on click, for any matching
 * listeners.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GenericSoundPlayer : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private string eventName;
    [SerializeField]
    private Audio.VolumeType volumeType;
    public void OnPointerClick(PointerEventData eventData)
    {
        EventManager.soundEvent.Invoke(eventName, volumeType);
    }
}
