/*
 * On click, shows a "Coming Soon!" popup with a single OK button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Firebase.Analytics;

public class PlayGames : MonoBehaviour
{
    public void OnClick()
    {
        EventManager.popUpEvent.Invoke("Coming Soon!", null, PopUpType.LongText, new string[] { "OK" });
    }
}
