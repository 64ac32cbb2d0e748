/*
 * Scales a target transform between min and max by pinch or the Z/X keys, at zoomSpeed per second,
 * and broadcasts zoomEvent (true for in, false for out) on every step. It does nothing while
 * accessibility mode is active. While a gallery image is showing, only instances marked isImage
 * respond.
 */
using UnityEngine;
using UnityEngine.Events;
namespace MenuSystem
{

    public class CheckPointZoom : MonoBehaviour
    {
        public Transform objToScale;
        public float zoomSpeed = 1;
        public float maxZoomScale = 2;
        public float minZoomScale = 1;
        public float distanceThreshold = 2;
        [SerializeField]
        private bool isImage;
        private void Update()
        {
            // This check lets the gallery image zoom without also zooming the checkpoint map
            // behind it.
            if (Settings.isGalleryImage && !isImage)
            {
                return;
            }
            if (UAP_AccessibilityManager.IsActive())
            {
                return;
            }
            if (Input.touchCount == 2)
            {

                // Store both touches.
                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                // Find the position in the previous frame of each touch.
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                // Find the magnitude of the vector (the distance) between the touches in each frame.
                float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float currentMagnitude = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;

                // Find the difference in the distances between each frame.
                float difference = prevMagnitude - currentMagnitude;
                if (difference < -distanceThreshold)
                {
                    ZoomIn();
                }
                if (difference > distanceThreshold)
                {
                    ZoomOut();
                }
            }
            // Keys are checked even during a pinch, so both can change the scale in one frame.
            if (Input.GetKey(KeyCode.Z))
            {
                ZoomIn();
            }
            if (Input.GetKey(KeyCode.X))
            {
                ZoomOut();
            }
        }
        private void ZoomIn()
        {
            float curScale = objToScale.localScale.x;
            // At speed 1 and 60 frames per second, each frame adds about 0.0167 to the scale.
            curScale += Time.deltaTime * zoomSpeed;
            curScale = Mathf.Clamp(curScale, minZoomScale, maxZoomScale);
            objToScale.localScale = new Vector3(curScale, curScale, 1);
            // Fires even when clamping leaves the scale unchanged, so listeners recompute bounds
            // every held frame.
            EventManager.zoomEvent.Invoke(true);
        }
        private void ZoomOut()
        {
            float curScale = objToScale.localScale.x;
            curScale -= Time.deltaTime * zoomSpeed;
            curScale = Mathf.Clamp(curScale, minZoomScale, maxZoomScale);
            objToScale.localScale = new Vector3(curScale, curScale, 1);
            EventManager.zoomEvent.Invoke(false);
        }
    }

    /// <summary>
    /// Concrete UnityEvent type carrying one bool argument.
    /// </summary>
    public class BoolEvent : UnityEvent<bool>
    {
    }
}
