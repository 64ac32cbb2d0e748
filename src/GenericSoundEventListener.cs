/*
 * Plays a random clip when a sound event with this object's configured name arrives, at the
 * settings volume for the event's volume type. Unlike the character listener, each matching event
 * restarts playback even while a clip is playing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
[RequireComponent(typeof(AudioSource))]
public class GenericSoundEventListener : MonoBehaviour
{
    [SerializeField]
    protected string eventName;
    [SerializeField]
    protected AudioSource audioSource;
    [SerializeField]
    protected AudioClip[] clips;
    private void OnEnable()
    {
        EventManager.soundEvent.AddListener(OnSoundEvent);
    }
    private void OnDisable()
    {
        EventManager.soundEvent.RemoveListener(OnSoundEvent);
    }

    private void OnSoundEvent(string eventName, Audio.VolumeType volumeType)
    {
        if (eventName != this.eventName)
        {
            return;
        }
        audioSource.volume = Settings.GetVolume(volumeType);
        audioSource.clip = clips[Random.Range(0, clips.Length)];
        audioSource.Play();

    }

}
