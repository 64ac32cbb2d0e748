/*
 * Plays a random page-flip clip through the audio manager whenever "OnPageFlip" fires, at most
 * once per frame.
 */
using UnityEngine;

public class MenuPageFlipListener : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] clips;
    [SerializeField]
    private Audio.AudioManager audioSource;
    private float lastPlayedTime = -1;
    private void OnEnable()
	{
        EventManager.StartListening("OnPageFlip", OnPageFlip);
	}
    private void OnDisable()
    {
        EventManager.StopListening("OnPageFlip", OnPageFlip);
    }

    private void OnPageFlip()
    {
        // Time.time stays constant within a frame, so extra triggers in the same frame compare
        // equal and are skipped. The starting value of -1 never matches.
        if(Mathf.Approximately(lastPlayedTime, Time.time))
        {
            return;
        }
        audioSource.PlayImmediately(clips[Random.Range(0, clips.Length)]);
        lastPlayedTime = Time.time;
    }

}
