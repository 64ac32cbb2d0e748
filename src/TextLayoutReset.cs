using UnityEngine;
using UnityEngine.UI;

public class TextLayoutReset : MonoBehaviour
{
    VerticalLayoutGroup layout;

    float defaultSize = 20;

    /// <summary>
    /// Subscribe and update size
    /// </summary>
    private void OnEnable()
    {
        EventManager.StartListening("OnScreenFlip", Rescale);
        EventManager.StartListening("ChangeFontSize", OnSettingsChange);
        Rescale();
    }

    /// <summary>
    /// Unsubscribe
    /// </summary>
    private void OnDisable()
    {
        EventManager.StopListening("OnScreenFlip", Rescale);
        EventManager.StopListening("ChangeFontSize", OnSettingsChange);
    }

    /// <summary>
    /// Toggling layout updates.
    /// </summary>
    void OnSettingsChange()
    {

        if (layout == null)
        {
            layout = GetComponent<VerticalLayoutGroup>();
        }
        // Spacing is nudged and then set back so the layout group marks itself dirty and rebuilds
        // after a font change.
        float spacing = layout.spacing;
        layout.spacing = spacing - 1;
        layout.spacing = spacing;
    }

    /// <summary>
    /// Change the spacing of individual cell on device flip.
    /// </summary>
    private void Rescale()
    {
        if (layout == null)
        {
            layout = GetComponent<VerticalLayoutGroup>();
        }
        // Spacing follows the short screen side, e.g. 1080 * 0.045 = 48.6.
        layout.spacing = Mathf.Min(Screen.width, Screen.height) * 0.045f;
    }
}
