/*
 * Turns pointer input on the playback slider into seek requests and sets a static flag while the
 * slider is held, so NodePool keeps auto-scrolling during the drag. Press and drag send
 * SliderPress with the current value, and release sends SliderRelease.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public class SliderController : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        /// <summary>
        /// Static, so it is shared by all sliders. It stays true from pointer down until pointer
        /// up.
        /// </summary>
        public static bool changing;

        [SerializeField]
        private Slider slider;

        public void OnDrag(PointerEventData eventData)
        {
            changing = true;
            EventManager.goToTimeEvent.Invoke(slider.value, GoToNodeCaller.SliderPress);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            changing = true;
            EventManager.goToTimeEvent.Invoke(slider.value, GoToNodeCaller.SliderPress);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            changing = false;
            EventManager.goToTimeEvent.Invoke(slider.value, GoToNodeCaller.SliderRelease);
        }
    }
}
