using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Player;

namespace MenuSystem
{
    /// <summary>
    /// Opens and closes menus over the scene and keeps their ids on a stack. The stack's base is
    /// [0] in a menu scene (the main menu) and [0, 0] in a story scene; menu id 0 is never closed.
    /// Over a story, opening the first menu pauses it and closing the last one resumes it.
    /// </summary>
    public class MenuManager : MonoBehaviour
    {
        public static MenuManager instance;

        public Stack<int> menuStack = new Stack<int>();

        // Scene loaded when backing out of a story.
        [SerializeField]
        private string menuScene = "MainMenu";

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Runs after every Awake, so PlayerManager.instance tells a story scene by now.
        /// </summary>
        private void Start()
        {
            menuStack.Clear();
            menuStack.Push(0);
            if (PlayerManager.instance != null)
            {
                menuStack.Push(0);
            }
        }

        /// <summary>
        /// Shows the menu over what is shown and puts its title in the overlay header.
        /// </summary>
        public static void LoadMenu(int id, bool record)
        {
            if (PlayerManager.instance != null && !Settings.isPopUpMenu)
            {
                Settings.isPaused = true;
                Settings.isPopUpMenu = true;
                EventManager.pauseEvent.Invoke(0, PauseCaller.SettingsButton);
            }

            MenuPool.Load(id);
            if (record)
            {
                instance.menuStack.Push(id);
            }

            if (Overlay.GlobalOverlay != null)
            {
                Overlay.GlobalOverlay.UpdateHeader(MenuPool.GetMenu(id).title);
            }
        }

        /// <summary>
        /// Closes the top menu and shows the one below. With no menu open over a story, it leaves
        /// for the menu scene: onBack(true) lets the story write its save first.
        /// </summary>
        public static void Back()
        {
            bool isStory = PlayerManager.instance != null;

            if (instance.menuStack.Peek() == 0)
            {
                if (isStory)
                {
                    EventManager.onBack.Invoke(true);
                    LoadScene(instance.menuScene);
                }
                else
                {
                    EventManager.onBack.Invoke(false);
                }
                return;
            }

            int top = instance.menuStack.Pop();
            MenuPool.GetMenu(top).gameObject.SetActive(false);
            EventManager.onBack.Invoke(false);

            int below = instance.menuStack.Peek();
            if (isStory && below == 0)
            {
                // The story itself is below: resume it.
                if (Settings.isPopUpMenu)
                {
                    Settings.isPaused = false;
                    Settings.isPopUpMenu = false;
                    EventManager.pauseEvent.Invoke(0, PauseCaller.SettingsButton);
                }
                return;
            }

            MenuPool.Load(below);
            if (Overlay.GlobalOverlay != null)
            {
                Overlay.GlobalOverlay.UpdateHeader(MenuPool.GetMenu(below).title);
            }
        }

        /// <summary>
        /// Menus open over a story close with its scene, so their pause is lifted.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (PlayerManager.instance != null && Settings.isPopUpMenu)
            {
                Settings.isPaused = false;
                Settings.isPopUpMenu = false;
            }
            SceneManager.LoadScene(name);
        }
    }
}
