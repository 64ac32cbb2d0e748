/*
 * Sets the UI drag threshold to 2% of screen width plus height and shares it statically, e.g.
 * (1920+1080)×0.02 = 60 pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragThresholdManager : MonoBehaviour
{
    public EventSystem eventSystem;
    public static int dragThreshold;

    void Awake()
    {
        dragThreshold = Mathf.RoundToInt((Screen.width + Screen.height) * 0.02f);
        eventSystem.pixelDragThreshold = dragThreshold;
    }
}
