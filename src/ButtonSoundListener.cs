/*
 * Plays a button clip through an AudioManager each time the PlayButtonSound event fires, listening
 * only while enabled.
 */
using Audio;
using UnityEngine;
using UnityEngine.Events;

public class ButtonSoundListener : MonoBehaviour
{
    [SerializeField]
    AudioClip buttonClip;

    [SerializeField]
    AudioManager audioSource;

    private void OnEnable()
    {
        EventManager.StartListening("PlayButtonSound", PlaySound);
    }

    private void OnDisable()
    {
        EventManager.StopListening("PlayButtonSound", PlaySound);
    }

    void PlaySound()
    {
        // Each click gets a random pitch from 0.5 to 2.
        audioSource.audioSource.pitch = 
            UnityEngine.Random.Range(0.5f, 2f);
        audioSource.PlayImmediately(buttonClip);
    }
}
