using UnityEngine;

/// <summary>
/// Raises "OnScreenFlip" and "RescaleMask" once each time the screen's size changes.
/// </summary>
public class ScreenFlipDetector : MonoBehaviour
{
    private int width;
    private int height;

    private void Awake()
    {
        width = Screen.width;
        height = Screen.height;
    }

    private void Update()
    {
        if (width == Screen.width && height == Screen.height) return;
        width = Screen.width;
        height = Screen.height;
        EventManager.TriggerEvent("OnScreenFlip");
        EventManager.TriggerEvent("RescaleMask");
    }
}
