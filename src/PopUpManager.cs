/*
 * Shows one of three pop-up panels whenever popUpEvent fires while this component is enabled. Each
 * panel is activated before Show is called. For multi-choice, every button label is broadcast with
 * its index, and each PopUpButton whose id matches takes that label.
 */
using UnityEngine;

public class PopUpManager : MonoBehaviour
{
    [SerializeField]
    private PopUpPanel longText;
    [SerializeField]
    private PopUpPanel shortText;
    [SerializeField]
    private PopUpPanel multiChoiceText;
    private void OnEnable()
    {
        EventManager.popUpEvent.AddListener(PopUp);
    }

    private void OnDisable()
    {
        EventManager.popUpEvent.RemoveListener(PopUp);
    }
    /// <summary>
    /// Initialize popups depending on type
    /// </summary>
    /// <param name="message"></param>
    /// <param name="image"></param>
    /// <param name="popUpType"></param>
    /// <param name="buttons"></param>
    private void PopUp(string message, Sprite image, PopUpType popUpType, string[] buttons)
    {
        // Unknown types show nothing. The long and short text panels also use the image as their
        // icon; multi-choice ignores it.
        switch (popUpType)
        {
            case PopUpType.LongText:
                longText.gameObject.SetActive(true);
                longText.icon.sprite = image;
                longText.Show(message);
                break;
            case PopUpType.ShortText:
                shortText.gameObject.SetActive(true);
                shortText.icon.sprite = image;
                shortText.Show(message);
                break;
            case PopUpType.MultiChoice:
                multiChoiceText.gameObject.SetActive(true);
                multiChoiceText.Show(message);
                // buttons must be non-null for MultiChoice. The panel is activated first because
                // PopUpButton subscribes in OnEnable, and a button that is still inactive would
                // miss its label.
                for (int i = 0; i < buttons.Length; i++)
                {
                    EventManager.onInitializePopUpButton.Invoke(buttons[i], i);
                }
                break;
        }
    }
}
