/*
 * Checkpoint for one chapter path, unlocked when the book's gallery save lists that chapter as
 * visited. Clicking an unlocked one asks for confirmation through the shared popup events. Answer
 * 0 writes this progress into the "Save" slot, then either reloads the current scene's player or
 * loads the book's scene, and finally resets the menu stack and overlay buttons. Pressing makes no
 * sound, because OnPress is empty; the click plays it instead.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Player;
using MenuSystem;
using Audio;
using static Overlay;
using UnityEngine.SceneManagement;

namespace Evmerex.CheckPointSystem
{
    public class CheckPointChoiceButton : CheckPointButton
    {
        [SerializeField]
        private ReadingProgress progress;
        
        public ReadingProgress Progress
        {
            get
            {
                return progress;
            }
            set
            {
                progress = value;
            }
        }

        protected override void OnEnable()
        {
            // The gallery save is keyed by book name; no save at all leaves the button locked.
            GallerySave save = SaveLoadManager.LoadGame<GallerySave>(Progress.bookName);
            if (save == null)
            {
                unlocked = false;
                base.OnEnable();
                return;
            }
            unlocked = ArrayUtility.Contains(save.chapterVisited, Progress.chapterId);
            base.OnEnable();
        }
        private void OnDisable()
        {
            // Removes every listener on the shared popup button event, not only this button's.
            EventManager.popUpButton.RemoveAllListeners();
        }
        protected override void OnClick()
        {
            if (unlocked)
            {
                EventManager.TriggerEvent("PlayButtonSound");
                // When the player is already at this chapter, the popup opens without subscribing,
                // so its answers do nothing here.
                if (PlayerManager.instance != null && PlayerManager.instance.readingProgress.bookName == Progress.bookName && PlayerManager.instance.readingProgress.chapterId == Progress.chapterId)
                {
                    EventManager.popUpEvent.Invoke("You are already here.", null, PopUpType.LongText, new string[] { "Yes", "No" });
                    return;
                }
                EventManager.popUpEvent.Invoke("Would you like to go to this path?", null, PopUpType.MultiChoice, new string[] { "Yes", "No" });
                // Added after the popup opens; the first button press removes it.
                EventManager.popUpButton.AddListener(OnPopUpButtonPress);

            }
            else
            {
                base.OnClick();
            }

        }

        private void OnPopUpButtonPress(int whichButton)
        {
            // Unsubscribing first means one popup answer is handled once. Any index other than 0
            // just ends the exchange.
            EventManager.popUpButton.RemoveListener(OnPopUpButtonPress);
            if (whichButton == 0)
            {
                EventManager.soundEvent.Invoke("Fastforward", VolumeType.SFX);
                LoadGame();
                // LoadGame, including its MenuManager.Back call, runs before the menu stack is
                // cleared and refilled.
                MenuManager.instance.menuStack.Clear();
                MenuManager.instance.menuStack.Push(0);
                MenuManager.instance.menuStack.Push(0);
                GlobalOverlay.SetActive(OverlayButtons.Checkpoint, false);
                GlobalOverlay.SetActive(OverlayButtons.Share, false);
                GlobalOverlay.SetActive(OverlayButtons.Back, true);
                GlobalOverlay.SetActive(OverlayButtons.Info, false);
            }
        }
        private void LoadGame()
        {
            // An existing save is reused, so only saveSlot is replaced and its other fields are
            // kept.
            ReadingSaveData saveData = SaveLoadManager.LoadGame<ReadingSaveData>("Save");
            SelectionManager.StartNewGame = false;
            if (saveData == null)
            {
                saveData = new ReadingSaveData();
            }
            saveData.saveSlot = Progress;
            SaveLoadManager.SaveGame(saveData, "Save");
            // The scene name is compared to the book name. On a match the player reloads from the
            // re-read save; otherwise the scene named after the book is loaded.
            if (SceneManager.GetActiveScene().name == saveData.saveSlot.bookName)
            {
                PlayerManager.instance.LoadGame(SaveLoadManager.LoadGame<ReadingSaveData>("Save").saveSlot);
                MenuManager.Back();
            }
            else
            {
                MenuManager.LoadScene(saveData.saveSlot.bookName);
            }
        }
        protected override void OnPress()
        {
        }
    }
}
