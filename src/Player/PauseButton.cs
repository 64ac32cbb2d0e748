/*
 * Toggles pause from a button. A click flips Settings.isPaused, swaps the sprite and invokes
 * onMatrix with the delay, and a coroutine raises the shared pause event after that delay. Pointer
 * down and up swap between pressed and unpressed sprites. Pause events from any caller except the
 * arrow button set the sprite again from Settings.isPaused.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Payload is a float, which handlers here call rewindTime and this button always sends as 0,
    /// plus the control that raised the event.
    /// </summary>
    public class PlayerPauseEvent : UnityEvent<float, PauseCaller>
    {

    }

    /// <summary>
    /// A click flips Settings.isPaused and the image at once, but pauseEvent is raised only after
    /// matrixTime seconds.
    /// </summary>
    public class PauseButton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler,
        IPointerUpHandler
    {
        [SerializeField] Image image;

        [SerializeField] Sprite pauseImage;
        [SerializeField] Sprite pauseImagePressed;
        [SerializeField] Sprite playImage;
        [SerializeField] Sprite playImagePressed;

        /// <summary>
        /// Holds the pending delayed pause, so a second click within matrixTime cancels the first
        /// click's event and only the last one is raised.
        /// </summary>
        Coroutine pauseRoutine;
        float matrixTime = 0.7f;

        private void OnEnable()
        {
            EventManager.pauseEvent.AddListener(OnPauseEvent);
            // Pause events are not received while disabled, so the sprite is set again from the
            // current state on enable.
            image.sprite = Settings.isPaused ? playImage : pauseImage;
        }

        private void OnDisable()
        {
            EventManager.pauseEvent.RemoveListener(OnPauseEvent);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            Settings.isPaused = !Settings.isPaused;
            image.sprite = Settings.isPaused ? playImage : pauseImage;

            if (pauseRoutine != null)
            {
                StopCoroutine(pauseRoutine);
            }
            pauseRoutine = StartCoroutine(Pause());
        }

        IEnumerator Pause()
        {
            EventManager.onMatrix.Invoke(matrixTime);
            yield return new WaitForSeconds(matrixTime);
            // PauseButton is not ArrowButton, so this event also reaches OnPauseEvent and sets the
            // sprite from the state at that moment.
            EventManager.pauseEvent.Invoke(0, PauseCaller.PauseButton);
        }

        void OnPauseEvent(float rewindTime, PauseCaller caller)
        {
            if (caller != PauseCaller.ArrowButton)
                image.sprite = Settings.isPaused ? playImage : pauseImage;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Any sprite other than pauseImage counts as the play state and gets the pressed play
            // image.
            if (image.sprite == pauseImage)
            {
                image.sprite = pauseImagePressed;
            }
            else
            {
                image.sprite = playImagePressed;
            }
        }

        /// <summary>
        /// Release shows the unpressed image again; a click then shows the other state's image.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (image.sprite == pauseImagePressed)
            {
                image.sprite = pauseImage;
            }
            else
            {
                image.sprite = playImage;
            }
        }
    }
}
