/*
 * Starts a story: fires "OnMenuLoad", clears the header, asks MenuManager to load the scene, and
 * records whether this is a new game. Of the overlay buttons it sets, only Back is left shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Firebase.Analytics;

namespace MenuSystem {
    public class PlayStoryButton : MenuButton
    {
        [SerializeField]
        private string sceneToLoad;
        [SerializeField]
        private bool startNewGame;

        override public void OnClick() {
            EventManager.TriggerEvent("OnMenuLoad");
            Overlay.GlobalOverlay.UpdateHeader(string.Empty);
            MenuManager.LoadScene(sceneToLoad);
            SelectionManager.StartNewGame = startNewGame;
            Overlay.GlobalOverlay.SetActive(Overlay.OverlayButtons.Checkpoint, false);
            Overlay.GlobalOverlay.SetActive(Overlay.OverlayButtons.Share, false);
            Overlay.GlobalOverlay.SetActive(Overlay.OverlayButtons.Back, true);
            Overlay.GlobalOverlay.SetActive(Overlay.OverlayButtons.Info, false);
            
        }
    }

    
}
