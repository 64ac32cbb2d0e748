/*
 * One entry in the more-stories list. All entries write into a single shared detail element
 * (image, description, store button), so whichever entry last ran Display decides what the panel
 * shows. A click sets the shared button and the navigator index, loads the detail menu through the
 * base class, then fills the panel. While enabled, the entry also listens for "OnUpdateImage" and
 * swaps in the server icon for its index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Firebase.Analytics;
using System.Linq;
using TMPro;

namespace MenuSystem {
    public class MoreStoriesLoader : MenuLoader {

        public Sprite bookCover;
        public Image icon;
        public string title;
        public TextMeshProUGUI titleText;
        public bool isReleased;
        [TextArea(2, 5)]
        public string description;
        public string buyLinkIOS;
        public string buyLinkAndroid;
        public string giftLinkIOS;
        public string giftLinkAndroid;

        public MoreStoriesElement element;
        public int index;

        private void OnEnable() {
            // So that the story cover will only change after server update
            EventManager.StartListening("OnUpdateImage", UpdateImage);
        }

        private void OnDisable() {

            EventManager.StopListening("OnUpdateImage", UpdateImage);
        }

        private void UpdateImage() {
            // Any failure here, such as config data that is not loaded or an index beyond
            // moreGameData, is swallowed, and the cover stays as it was.
            try
            {
                // Uses Unity object truthiness: a null or destroyed sprite is skipped.
                if (IAPServerConfig.configData.moreGameData[index].icon)
                {
                    icon.sprite = IAPServerConfig.configData.moreGameData[index].icon;
                    bookCover = icon.sprite;
                }
            }
            catch(System.Exception)
            {
                // Just catch it so it won't cause any error (if you run test project directly without starting the project from bootloader)
            }
            

        }
        public override void OnClick() {
                menuToLoad.title = title;
                element.button.bookName = title;
                element.button.IsReleased = isReleased;
                element.button.url = buyLinkAndroid;
                MoreStoriesNavigator.CurIndex = index;
                base.OnClick();
                
                Display();
            

        }

        public void Display() {
            // Sets the header, cover, description, button state and url, plus CurIndex, so the
            // navigator's arrows start from this entry.
            menuToLoad.title = title;
            Overlay.GlobalOverlay.UpdateHeader(title);
            element.image.sprite = bookCover;
            element.description.text = description;
            MoreStoriesNavigator.CurIndex = index;
            element.button.IsReleased = isReleased;
            element.button.url = buyLinkAndroid;
            element.button.bookName = title;
        }

    }
}
