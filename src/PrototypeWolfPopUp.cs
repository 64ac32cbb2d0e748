/*
 * Handles a wolf option click: when wolfEnabled is set it shows a long-text pop-up with wolfIcon,
 * otherwise it loads shareOrBuyMenu by its id.
 */
using MenuSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PrototypeWolfPopUp : MonoBehaviour
{
    public Sprite wolfIcon;
    public bool wolfEnabled = false;
    public Menu shareOrBuyMenu;


    public void OnClick()
    {
        if(wolfEnabled)
        {
            EventManager.popUpEvent.Invoke("You need to have completed the story in order to play as a wolf.", wolfIcon, PopUpType.LongText, null);
        }
        else
        {
            MenuManager.LoadMenu(shareOrBuyMenu.id, true);
        }
    }

}
