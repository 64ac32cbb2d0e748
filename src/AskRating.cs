/*
 * Shows a rating prompt when the "AskRating" event fires and opens the store link if the user
 * agrees. The answer arrives through popUpButton, which is subscribed only while that prompt is
 * open. With parental lock on, the parental gate sits between the answer and the link, and its
 * success comes back through parentalGateEvent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AskRating : MonoBehaviour
{
    [SerializeField]
    private string askMessage = "Did you like our story? Please rate our app";
    [SerializeField]
    private string googleUrl = string.Empty;
    [SerializeField]
    private string appleUrl = string.Empty;

    private void OnEnable()
    {
        EventManager.StartListening("AskRating", OnAskRating);
        EventManager.parentalGateEvent.AddListener(OnParentalEvent);
    }


    private void OnDisable()
    {
        EventManager.StopListening("AskRating", OnAskRating);
        EventManager.parentalGateEvent.RemoveListener(OnParentalEvent);
        // Also drops a popup listener that is left over if the object is disabled while the prompt
        // is open.
        EventManager.popUpButton.RemoveListener(OnPopUpButtonPressed);
    }

    private void OnAskRating() {
        // The flag is saved before the prompt appears, so the app counts as having asked even if
        // the prompt is dismissed.
        Settings.askedToRate = true;
        SettingsManager.SaveSettings();
        EventManager.popUpEvent.Invoke(askMessage, null, PopUpType.MultiChoice, new string[] { "Yes", "No"});
        EventManager.popUpButton.AddListener(OnPopUpButtonPressed);        
    }

    private void OnPopUpButtonPressed(int buttonIndex) {
        // Unsubscribes first, so each prompt is answered once; index 0 is "Yes", and any other
        // index does nothing.
        EventManager.popUpButton.RemoveListener(OnPopUpButtonPressed);
        if (buttonIndex == 0)
        {
            // Url link
            if (Settings.parentalLock)
            {
                ParentalGateManager.SetActive(true, ParentalEventType.AskRate);
            }
            else
            {
                OpenURL();
            }
        }
            
    }

    private void OnParentalEvent(bool isAnswer, ParentalEventType eventType)
    {
        // Go to the respective link address 
        if (eventType == ParentalEventType.AskRate && isAnswer)
        {
            OpenURL();
        }
    }

    private void OpenURL()
    {
        Application.OpenURL(googleUrl);
    }
}
