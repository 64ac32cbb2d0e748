/*
 * Ending checkpoint unlocked when the "Gallery" save lists its unlock id. Clicking an unlocked one
 * plays the page-flip sound and sends its position, size and sprite to the gallery event for a
 * large view. Locked ones fall back to the base popup.
 */
using MenuSystem;
using UnityEngine;
using UnityEngine.Events;
namespace Evmerex.CheckPointSystem
{
    public class CheckPointEndingButton : CheckPointButton
    {
        [SerializeField]
        private int unlockId;
        [SerializeField]
        private Sprite spriteToShow;
        [SerializeField]
        private GalleryLargeImage largeVersion;
        protected override void OnEnable()
        {
            GallerySave save = SaveLoadManager.LoadGame<GallerySave>("Gallery");
            if (save == null)
            {
                unlocked = false;
                base.OnEnable();
                return;
            }
            unlocked = ArrayUtility.Contains(save.unlocked, unlockId);
            base.OnEnable();
        }

        protected override void OnClick()
        {
            if (unlocked)
            {
                EventManager.TriggerEvent("OnPageFlip");
                EventManager.galleryEvent.Invoke(transform.position, GetComponent<RectTransform>().sizeDelta, spriteToShow);
            }
            else
            {
                base.OnClick();

            }
        }

    }

}
