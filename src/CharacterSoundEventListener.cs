/*
 * Plays a voice clip when a character sound event with this object's configured name arrives. The
 * stereo pan is set from the character's location, and the volume comes from the voice setting. A
 * counter sometimes swaps the usual random clip for one from a special list.
 */
using UnityEngine;
[RequireComponent(typeof(AudioSource))]
public class CharacterSoundEventListener : MonoBehaviour
{
    [SerializeField]
    private string eventName;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip[] clips;
    [SerializeField]
    private AudioClip[] specialClips;
    private int numPlayed = 0;
    private void OnEnable()
    {
        EventManager.characterSoundEvent.AddListener(OnSoundEvent);
    }
    private void OnDisable()
    {
        EventManager.characterSoundEvent.RemoveListener(OnSoundEvent);
    }

    /// <summary>
    /// Every listener receives every character sound event, so the name filter is what keeps other
    /// speakers' clicks from triggering this source.
    /// </summary>
    private void OnSoundEvent(string eventName, Data.CharacterLocation location)
    {
        if (eventName != this.eventName)
        {
            return;
        }
        switch (location)
        {
            case Data.CharacterLocation.Left:
                audioSource.panStereo = -0.33f;
                break;
            case Data.CharacterLocation.Right:
                audioSource.panStereo = 0.0f;
                break;
            case Data.CharacterLocation.Middle:
                audioSource.panStereo = 0.33f;
                break;
        }
        audioSource.volume = Settings.GetVolume(Audio.VolumeType.Voice);
        // The counter counts every matching event, including ones that play nothing because a clip
        // is still sounding. At ten, a special clip interrupts whatever is playing and the counter
        // restarts, then goes to one. So the first special plays on the eleventh event and later
        // ones on every tenth.
        if (numPlayed == 10)
        {
            audioSource.clip = specialClips[Random.Range(0, specialClips.Length)];
            audioSource.Play();
            numPlayed = 0;
        }
        else if (!audioSource.isPlaying)
        {
            audioSource.clip = clips[Random.Range(0, clips.Length)];
            audioSource.Play();
        }
        numPlayed++;

    }

}
