/*
 * Keeps a growable pool of TextElement children inside a vertical layout and eases the ScrollRect
 * toward the most recently shown element. InitializeElement and GetElement activate elements by
 * index and add five more when the index runs past the end. Setting TargetElement restarts a
 * three-second auto-scroll budget held in scrolledTime. Update runs Scroll every frame unless the
 * user presses the mouse outside a slider drag or turns the wheel, which uses up the budget and
 * leaves the view where the user put it. Rescale sizes the scroll view to the screen and caches
 * the world corners and height that Scroll compares element positions against.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public class NodePool : Scaler
    {
        /// <summary>
        /// Multiplier on Time.deltaTime for each Lerp step, so the view moves about 3 × deltaTime
        /// of the remaining distance per frame.
        /// </summary>
        private const float SCROLL_SPEED = 3f;
        /// <summary>
        /// Seconds of auto-scrolling allowed after each new target. Scroll stops once ScrolledTime
        /// reaches this value.
        /// </summary>
        private const float SCROLL_TIME = 3f;
        /// <summary>
        /// Number of elements instantiated at once whenever an index falls past the end of the
        /// pool.
        /// </summary>
        private const int POOL_SIZE = 5;

        public TextElement elementPrefab;
        public TextElement[] elements;
        public RectTransform layOut;
        public ScrollRect scrollRect;
        /// <summary>
        /// Element the view follows. It is set only through TargetElement, so every change also
        /// resets scrolledTime.
        /// </summary>
        private TextElement targetElement;
        private RectTransform scrollRectTransform;
        /// <summary>
        /// World corners of the scroll view, filled by Rescale in Unity's order: [0] bottom-left
        /// and [1] top-left. Scroll reads their y values as the visible bounds.
        /// </summary>
        private Vector3[] corners = new Vector3[4];
        public static NodePool _Instance;
        /// <summary>
        /// Seconds spent auto-scrolling toward the current target. Update sets it to SCROLL_TIME to
        /// end the auto-scroll early.
        /// </summary>
        private float scrolledTime;

        /// <summary>
        /// World-space height of the scroll view, taken from the corners in Rescale.
        /// </summary>
        private float scrollRectLength;

        private void Awake()
        {
            // Static handle that PlayerManager uses to clear the pool. The last NodePool to wake
            // up wins.
            _Instance = this;
        }

        protected override void ScalerOnEnable()
        {
            EventManager.pauseEvent.AddListener(OnPause);
        }

        protected override void ScalerOnDisable()
        {
            EventManager.pauseEvent.RemoveListener(OnPause);
        }

        void OnPause(float rewindTime, PauseCaller caller)
        {
            // Only resuming, and not pausing, restarts the auto-scroll budget, so the view can
            // scroll back to the target after a pause.
            if (!Settings.isPaused)
            {
                ScrolledTime = 0;
            }
        }

        protected override void Rescale()
        {
            float heightRatio = 0.18f;
            RectTransform rect = scrollRect.GetComponent<RectTransform>();
            // The view keeps the full screen width and loses 18% of the smallest of width, height
            // and PCWidth at both top and bottom. For example, on a 1080×1920 screen with PCWidth
            // at least 1080, it loses 388.8 and ends up 1531.2 high.
            rect.sizeDelta = new Vector2(Screen.width, Screen.height - (Mathf.Min(Screen.width, Screen.height, PCWidth) * heightRatio * 2f));
            rect.GetWorldCorners(corners);
            // GetWorldCorners gives world positions, so this height is in world units.
            scrollRectLength = Mathf.Abs(corners[1].y - corners[0].y);
        }

        public void Scroll()
        {
            if (TargetElement == null)
            {
                return;
            }
            // The RectTransform is looked up lazily on the first scroll.
            if (scrollRectTransform == null)
            {
                scrollRectTransform = scrollRect.GetComponent<RectTransform>();
            }
            // An inactive target, such as one left after Clear, is not followed.
            if (!TargetElement.gameObject.activeSelf)
            {
                return;
            }
            if (ScrolledTime < SCROLL_TIME)
            {
                // An element shorter than the view is only scrolled when it sticks out of an edge.
                // A taller one is always positioned.
                if (TargetElement.elementTransform.sizeDelta.y < scrollRectLength)
                {
                    // Element is smaller than window.
                    if (TargetElement.MinPos() < corners[0].y)
                    {
                        // Element is going out of the window at the bottom, so scroll down
                        scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, 0, Time.deltaTime * SCROLL_SPEED);
                    }
                    else if (TargetElement.MaxPos() > corners[1].y)
                    {
                        // Element is going out of the window at the top, so scroll up
                        float normalizedPosition = Mathf.Lerp(1, 0, TargetElement.CurPos() / layOut.sizeDelta.y);
                        // Mathf.Lerp clamps its t, so a CurPos/layout ratio outside 0..1 gives 1
                        // (top) or 0 (bottom). For example, a ratio of 0.75 gives a target of
                        // 0.25.
                        scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, normalizedPosition, Time.deltaTime * SCROLL_SPEED);
                    }
                }
                else
                {
                    // Element is bigger than screen, scroll it up for readability.
                    float elementPosition = Mathf.Abs(TargetElement.CurPos());
                    float halfHeight = TargetElement.elementTransform.sizeDelta.y * 0.5f;
                    // Distance from the top of the layout to the top of the element.
                    float topOffset = elementPosition - halfHeight;
                    float scrollableHeight = layOut.sizeDelta.y - scrollRectLength;
                    // Converts that offset into ScrollRect terms, where 1 is the top. For example,
                    // an element at 1200 that is 400 high gives a topOffset of 1000; with a layout
                    // of 3000 and a view of 1000, the target is 1 − 1000/2000 = 0.5.
                    float normalizedPosition = 1 - topOffset / scrollableHeight;

                    scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, normalizedPosition, Time.deltaTime * SCROLL_SPEED);
                }
                // The budget is spent even on frames where the element already fits and nothing
                // moves.
                ScrolledTime += Time.deltaTime;
            }
        }

        void Update()
        {
            // A mouse press cancels the auto-scroll unless the SliderController is being dragged,
            // so seeking with the slider does not stop the view from following.
            if ((Input.GetMouseButton(0) && !SliderController.changing)
                || Input.mouseScrollDelta.magnitude > 0)
            {
                scrolledTime = SCROLL_TIME;
            }
            else
            {
                Scroll();
            } 
        }

        public void InitializeElement(int index)
        {
            // Grows by one batch of POOL_SIZE. The new objects start inactive under layOut.
            if (index >= elements.Length)
            {
                // Need to initialize more elements
                for (int i = 0; i < POOL_SIZE; i++)
                {
                    GameObject newElement = GameObject.Instantiate(elementPrefab.gameObject);
                    newElement.transform.localScale = new Vector3(1f, 1f, 1f);
                    newElement.SetActive(false);
                    newElement.transform.SetParent(layOut);
                }
                // Rebuilds the array from the layout's children, including inactive ones, so the
                // order follows the child order.
                elements = layOut.GetComponentsInChildren<TextElement>(true);
            }
            elements[index].gameObject.SetActive(true);
            if (layoutGroup == null)
            {
                layoutGroup = layOut.GetComponent<VerticalLayoutGroup>();
            }
            // Disabling and re-enabling the group makes it lay out the children again, now
            // including the newly activated one.
            layoutGroup.enabled = false;
            layoutGroup.enabled = true;
            // Makes the activated element the scroll target and restarts the auto-scroll budget.
            TargetElement = elements[index];
        }

        private VerticalLayoutGroup layoutGroup;

        /// <summary>
        /// An index that already exists is returned as it is, without being activated or targeted.
        /// Only an index past the end goes through InitializeElement.
        /// </summary>
        public TextElement GetElement(int index)
        {
            if (index < elements.Length)
            {
                return elements[index];
            }
            InitializeElement(index);
            return TargetElement;
        }

        public void Clear()
        {
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i].gameObject.SetActive(false);
            }
            // Jumps back to the top, because 1 is the top in verticalNormalizedPosition.
            scrollRect.verticalNormalizedPosition = 1;
        }

        public float ScrolledTime
        {
            get { return scrolledTime; }
            set { scrolledTime = value; }
        }

        public TextElement TargetElement
        {
            get { return targetElement;}
            set
            {
                targetElement = value;
                // A new target always gets a fresh SCROLL_TIME of auto-scrolling.
                scrolledTime = 0;
            }
        }
    }
}
