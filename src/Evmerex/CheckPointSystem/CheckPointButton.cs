/*
 * Base checkpoint button that shows normal or pressed sprites when unlocked, and question-mark
 * sprites when locked, swapping them on pointer down and up. Subclasses decide `unlocked` before
 * calling the base OnEnable and override OnPress and OnClick. The base click plays the button
 * sound and shows a "not played yet" popup, which locked subclasses fall back to.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Player;
using MenuSystem;
using Audio;
using static Overlay;
namespace Evmerex.CheckPointSystem
{
    public class CheckPointButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,IPointerClickHandler
    {
        [SerializeField]
        public Image image;
        [SerializeField]
        protected Sprite norm;
        [SerializeField]
        protected Sprite pressed;
        [SerializeField]
        protected Sprite questionMark;
        [SerializeField]
        protected Sprite questionMarkPressed;
        /// <summary>
        /// Defaults to locked, so the question-mark sprite shows unless a subclass sets this before
        /// the base OnEnable runs.
        /// </summary>
        protected bool unlocked = false;

        public Sprite Normal
        {
            get
            {
                return norm;
            }
        }

        protected virtual void OnEnable()
        {
            image.sprite = unlocked ? norm : questionMark;
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            // OnPress runs before the sprite swap, so a subclass overriding it can silence the
            // press sound without changing the visuals.
            OnPress();
            image.sprite = unlocked ? pressed : questionMarkPressed;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            image.sprite = unlocked ? norm : questionMark;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClick();
        }
        protected virtual void OnClick()
        {
            EventManager.TriggerEvent("PlayButtonSound");
            EventManager.popUpEvent.Invoke("You have not played this path yet.", null, PopUpType.LongText, new string[] { "OK" });
        }
        protected virtual void OnPress()
        {
            EventManager.TriggerEvent("PlayButtonSound");
        }
    }
}
