/*
 * Keeps the required AudioSource at the volume stored in Settings for its volume type. It reads
 * that volume once in Awake and again on every slider change while enabled.
 */
using Audio;
using UnityEngine;

namespace Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioVolumeEventListener : MonoBehaviour
    {
        AudioSource source;

        [SerializeField]
        VolumeType volumeType;

        void Awake()
        {
            source = GetComponent<AudioSource>();
            source.volume = Settings.GetVolume(volumeType);
        }

        private void OnEnable()
        {
            EventManager.onSliderValueChange.AddListener(AdjustVolume);
        }

        private void OnDisable()
        {
            EventManager.onSliderValueChange.RemoveListener(AdjustVolume);
        }

        /// <summary>
        /// The slider type and value are ignored; the volume is always read again from Settings.
        /// </summary>
        void AdjustVolume(SliderType sliderType, float val)
        {
            source.volume = Settings.GetVolume(volumeType);
        }
    }
}
