/*
 * Gallery slot that shows the unlocked frame with its image, or the locked frame with the image
 * hidden, according to isUnlocked. UpdateIcon must be called after isUnlocked changes, since
 * nothing else refreshes the visuals. An unlocked click sends page-flip and gallery events with
 * its image; a locked click shows a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace MenuSystem
{
    public class GalleryIcon : MonoBehaviour, IPointerDownHandler
    {
        public int id;
        public Image image;
        public bool isUnlocked;
        private Button button;
        private Image frame;

        public Sprite lockedSprite;
        public Sprite unlockedSprite;

        /// <summary>
        /// Components are fetched on the first call, so this works whenever it is called.
        /// </summary>
        public void UpdateIcon()
        {
            if (button == null)
            {
                button = GetComponent<Button>();
            }
            if (frame == null)
            {
                frame = GetComponent<Image>();
            }
            if (isUnlocked)
            {
                frame.sprite = unlockedSprite;
                image.gameObject.SetActive(true);
            }
            else
            {
                frame.sprite = lockedSprite;
                image.gameObject.SetActive(false);
            }
        }
        public void OnClick()
        {
            if (isUnlocked)
            {
                EventManager.TriggerEvent("OnPageFlip");
                EventManager.galleryEvent.Invoke(transform.position, GetComponent<RectTransform>().sizeDelta, image.sprite);
            }
            else
            {
                EventManager.popUpEvent.Invoke("You have not discovered this ending yet!", null, PopUpType.LongText, new string[] { "Ok" });
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Only locked presses play the button sound; unlocked clicks get the page-flip sound
            // instead.
            if(!isUnlocked)
            {
                EventManager.TriggerEvent("PlayButtonSound");
            }
        }
    }
}
