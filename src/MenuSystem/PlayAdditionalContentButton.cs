/*
 * While its unlock handler reports Locked, shows a popup telling the user to finish
 * originalBookName. Otherwise it behaves exactly like the linked PlayStoryButton.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Firebase.Analytics;

namespace MenuSystem {
    public class PlayAdditionalContentButton : MonoBehaviour {

        [SerializeField]
        StoryUnlockButtonHandler unlockHandler;
        [SerializeField]
        PlayStoryButton storyButton;
        [SerializeField]
        string originalBookName;


        public void OnClick() {
            if (unlockHandler.Locked) {
                EventManager.popUpEvent.Invoke("You need to finish the " + originalBookName + " in order unlock this story.", null, PopUpType.LongText, new string[] { "OK" });
            }
            else {
                storyButton.OnClick();
            }
        }
    }
}
