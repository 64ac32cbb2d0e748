/*
 * Switches the main menu between a darker look and a lighter look. The mask offsets, the
 * background colour and GlobalPanel's visibility follow darkerMenu whenever the menu is enabled or
 * toggled.
 */
using UnityEngine;
using UnityEngine.UI;
using Audio;

namespace MenuSystem
{
    public class PrototypeMainMenu : Menu
    {
        public Color lighterBackgroundColor;
        public MainMenuMaskScale maskScale;

        public bool darkerMenu = false;

        private void OnEnable()
        {
            if (darkerMenu)
            {
                maskScale.OffsetBot = 0.12f;
                maskScale.OffsetTop = 0.14f;
                // Runs after both offsets are set, so the mask is rescaled once with the new pair.
                maskScale.Rescale();
                EventManager.backgroundColorChange.Invoke(backgroundColor);
                GlobalPanel.SetActive(true);
            }
            else 
            {
                maskScale.OffsetBot = 0f;
                maskScale.OffsetTop = 0.03f;
                maskScale.Rescale();
                EventManager.backgroundColorChange.Invoke(lighterBackgroundColor);
                GlobalPanel.SetActive(false);
            }
        }

        public void Toggle()
        {
            // While the menu is inactive the toggle does nothing, so darkerMenu only changes when
            // the look can be applied right away.
            if (!this.gameObject.activeSelf)
            {
                return;
            }
            darkerMenu = !darkerMenu;
            OnEnable();
        }

        private void OnDisable()
        {
            // Always shows GlobalPanel again, undoing the hide done by the lighter look.
            GlobalPanel.SetActive(true);
        }
    }
}
