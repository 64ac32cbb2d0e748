/*
 * Starts a purchase restore from a button. It shows a wait pop-up, listens once for a pop-up
 * button click, and ignores presses while purchaseOption is already Restore.
 */
using IAP;
using UnityEngine;

public class RestorePurchaseButton : MonoBehaviour
{
    public void OnClick()
    {
        // Restore in purchaseOption acts as an in-progress marker here, so repeated presses don't
        // start a second restore.
        if(IAPManager.instance.purchaseOption == InitiatedPurchaseOption.Restore)
        {
            return;
        }
        else
        {
            EventManager.popUpEvent.Invoke("Restoring purchase. Please wait.", null, PopUpType.LongText, "OK");
            // The listener removes itself on the next pop-up button click, or in OnDisable, so it
            // never stays registered after the button goes away.
            EventManager.popUpButton.AddListener(OnPopUpButtonClicked);
            IAPManager.instance.RestorePurchase();
        }          
    }

    void OnPopUpButtonClicked(int buttonId)
    {
        EventManager.popUpButton.RemoveListener(OnPopUpButtonClicked);
    }

    private void OnDisable()
    {
        EventManager.popUpButton.RemoveListener(OnPopUpButtonClicked);
    }
}
