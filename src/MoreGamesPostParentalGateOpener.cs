/*
 * While enabled, opens the stored url when a successful MoreGames parental event arrives; failures
 * and other event types are ignored. GetMoreGamesButton sets the url before it raises or gates
 * that event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Firebase.Analytics;

public class MoreGamesPostParentalGateOpener : MonoBehaviour
{
    public string url;

    private void OnEnable() {
        EventManager.parentalGateEvent.AddListener(OnParentalGate);
    }

    private void OnDisable() {
        EventManager.parentalGateEvent.RemoveListener(OnParentalGate);
    }

    public void OnParentalGate(bool isAnswer, ParentalEventType eventType) {
        
        // Go to the respective link address 
        if (eventType == ParentalEventType.MoreGames && isAnswer) {
            Application.OpenURL(url);
        }
    }
}
