/*
 * Sets Settings.playMatrix to the opposite of Settings.isPaused, then loads the menu with id
 * menuId.
 */
using UnityEngine;
using UnityEngine.UI;
using MenuSystem;
using static Overlay;

public class FooterCheckPoint : MonoBehaviour
{
    [SerializeField] int menuId;

    public void OnClick(){

        if(Settings.isPaused){
            Settings.playMatrix = false;
        }else{
            Settings.playMatrix = true;
        }

        MenuManager.LoadMenu(menuId, true);
    }
}
