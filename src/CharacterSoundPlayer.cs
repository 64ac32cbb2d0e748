/*
 * Broadcasts this object's configured character sound name and location on click, for any matching
 * listeners.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CharacterSoundPlayer : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private string eventName;
    [SerializeField]
    private Data.CharacterLocation location;
    public void OnPointerClick(PointerEventData eventData)
    {
        EventManager.characterSoundEvent.Invoke(eventName, location);
    }
}
