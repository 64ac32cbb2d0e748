/*
 * Shows the cloud object the first time a "ShowCloud" event arrives, and ignores every later
 * event.
 */
using UnityEngine;

public class PlayerCloudFade : MonoBehaviour
{
    [SerializeField] private GameObject cloud;

    /// <summary>
    /// Static, so once any instance has shown its cloud, no other instance shows one.
    /// </summary>
    public static bool ShowedAlready = false;

    private void OnEnable()
    {
        EventManager.StartListening("ShowCloud", ShowCloud);
    }

    private void OnDisable()
    {
        EventManager.StopListening("ShowCloud", ShowCloud);
    }

    private void ShowCloud()
    {
        if (!ShowedAlready)
        {
            cloud.SetActive(true);
            ShowedAlready = true;
        }
    }
}
