/*
 * Registry of menus by id, reached through a static instance set in Awake, so GetMenu and Load
 * work only after Awake and only with the last pool that woke. Load activates the menu and logs an
 * analytics event named by its title, or "Main Menu" for id 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Firebase.Analytics;
using System.Collections.Generic;

namespace MenuSystem {
    public class MenuPool : MonoBehaviour {
        public Menu[] menus;

        Dictionary<int, Menu> menuDictionary = new Dictionary<int, Menu>();

        public static MenuPool _Instance;

        void Awake() {
            _Instance = this;

            // Add all menus into a dictionary
            for (int i = 0; i < menus.Length; i++) {
                // Dictionary.Add throws on a duplicate id, so every menu id must be unique.
                menuDictionary.Add(menus[i].id, menus[i]);
            }
        }

        public static Menu GetMenu(int menuID) {
            // An unknown id throws KeyNotFoundException.
            return _Instance.menuDictionary[menuID];
        }

        public static void Load(int menuID) {
            _Instance.menuDictionary[menuID].gameObject.SetActive(true);
            if(menuID == 0) FirebaseAnalytics.LogEvent("Load_Menu", "Name", "Main Menu");
            else FirebaseAnalytics.LogEvent("Load_Menu", "Name", _Instance.menuDictionary[menuID].title);
        }
    }
}
