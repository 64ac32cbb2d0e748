/*
 * Binds a Slider to one static by SliderType: SFX and MUSIC to the Settings volumes, FONT to
 * FontScaler.fontSizeSettings. Each move writes the static and raises onSliderValueChange, plus
 * "ChangeFontSize" for FONT; only a release saves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Slider for one lasting setting. It shows the stored value; a move stores the value and tells
/// the listeners, and a release saves the settings.
/// </summary>
[RequireComponent(typeof(Slider))]
public class SettingsSlider : MonoBehaviour, IPointerUpHandler
{
    [SerializeField]
    private SliderType sliderType;
    private Slider slider;

    private void OnEnable()
    {
        slider = GetComponent<Slider>();
        // Set before the listener is added, so showing the stored value raises no event.
        slider.value = Value;
        slider.onValueChanged.AddListener(OnValueChanged);
    }

    /// <summary>
    /// Pairs with OnEnable, so re-enabling never adds the listener twice.
    /// </summary>
    private void OnDisable()
    {
        slider.onValueChanged.RemoveListener(OnValueChanged);
    }

    private float Value
    {
        get
        {
            switch (sliderType)
            {
                case SliderType.SFX:
                    return Settings.sfxVolume;
                case SliderType.MUSIC:
                    return Settings.musicVolume;
            }
            // FONT reaches here, as the switch returns only for the two volumes.
            return FontScaler.fontSizeSettings;
        }
        set
        {
            switch (sliderType)
            {
                case SliderType.SFX:
                    Settings.sfxVolume = value;
                    break;
                case SliderType.MUSIC:
                    Settings.musicVolume = value;
                    break;
                case SliderType.FONT:
                    FontScaler.fontSizeSettings = value;
                    break;
            }
        }
    }

    private void OnValueChanged(float value)
    {
        Value = value;
        EventManager.onSliderValueChange.Invoke(sliderType, value);
        if (sliderType == SliderType.FONT)
        {
            EventManager.TriggerEvent("ChangeFontSize");
        }
    }

    /// <summary>
    /// One write per drag; values moved without a release wait for a later save.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        SettingsManager.SaveSettings();
    }
}
