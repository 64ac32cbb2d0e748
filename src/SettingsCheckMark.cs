using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Check box for one lasting on/off setting. A release flips it, shows the check, tells the
/// listeners and saves the settings.
/// </summary>
public class SettingsCheckMark : MonoBehaviour, IPointerUpHandler
{
    private enum Setting { ReadingAssistant, ParentalLock }

    [SerializeField]
    private Setting setting;
    [SerializeField]
    private GameObject check;

    private void OnEnable()
    {
        check.SetActive(Value);
    }

    private bool Value
    {
        get
        {
            return setting == Setting.ParentalLock ? Settings.parentalLock : Settings.readingAssistant;
        }
        set
        {
            if (setting == Setting.ParentalLock)
            {
                Settings.parentalLock = value;
            }
            else
            {
                Settings.readingAssistant = value;
            }
        }
    }

    /// <summary>
    /// eventData is not read; the accessible check box passes null.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        bool newValue = !Value;
        Value = newValue;
        check.SetActive(newValue);
        EventManager.onToggleValueChange.Invoke(newValue);
        SettingsManager.SaveSettings();
    }
}
