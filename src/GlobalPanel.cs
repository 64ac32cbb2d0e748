using UnityEngine;

/// <summary>
/// Backdrop panel behind the menus. The last one to run Awake is the one SetActive shows or hides.
/// </summary>
public class GlobalPanel : MonoBehaviour
{
    private static GlobalPanel instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Does nothing when the scene has no panel.
    /// </summary>
    public static void SetActive(bool isActive)
    {
        if (instance == null) return;
        instance.gameObject.SetActive(isActive);
    }
}
