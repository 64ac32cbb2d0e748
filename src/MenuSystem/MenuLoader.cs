/*
 * On click, opens its assigned menu through MenuManager.LoadMenu, passing that menu's id and true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Firebase.Analytics;

namespace MenuSystem
{
    public class MenuLoader : MenuButton
    {
        public Menu menuToLoad;

        override public void OnClick()
        {
            base.OnClick();
            MenuManager.LoadMenu(menuToLoad.id, true);
        }
    }
}
