// Stand-in for the game engine's UI components (not the real engine library). Nothing is drawn;
// the components keep their state, buttons answer clicks and the vertical layout group stacks
// its children.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of drawn UI elements.</summary>
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>Shows a sprite.</summary>
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>Plain UI text.</summary>
    public class Text : MaskableGraphic
    {
    }

    /// <summary>Base of interactive UI controls (it takes pointer down and up, as the engine's does).</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable { get; } = true;

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }
    }

    /// <summary>Sprites a button shows in its states.</summary>
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
    }

    /// <summary>Raises onClick when clicked while active, enabled and interactable.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }

        public SpriteState spriteState { get; set; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !interactable) return;
            m_OnClick.Invoke();
        }
    }

    /// <summary>
    /// A value from 0 to 1, set by code or by a drag, which moves it to the pointer's place from
    /// the left edge to the right; a change raises onValueChanged.
    /// </summary>
    public class Slider : Selectable, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        float m_Value;
        SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>The value, kept within 0..1.</summary>
        public virtual float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector3[] corners = new Vector3[4];
            ((RectTransform)transform).GetWorldCorners(corners);
            value = (eventData.position.x - corners[0].x) / (corners[3].x - corners[0].x);
        }
    }

    /// <summary>
    /// A scroll view. verticalNormalizedPosition (1 top, 0 bottom) is kept as a number; drags and
    /// wheel scrolls move it by their distance over the content height that does not fit the view.
    /// The content is not moved.
    /// </summary>
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool vertical = true;
        public float scrollSensitivity = 1f;

        float m_VerticalNormalizedPosition = 1f;
        bool m_Dragging;

        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = value; }
        }

        float HiddenHeight()
        {
            if (content == null) return 0f;
            RectTransform view = viewport != null ? viewport : (RectTransform)transform;
            return content.rect.height - view.rect.height;
        }

        void MoveBy(float pixels)
        {
            float hidden = HiddenHeight();
            if (!vertical || hidden <= 0f) return;
            m_VerticalNormalizedPosition = Mathf.Clamp01(m_VerticalNormalizedPosition - pixels / hidden);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!isActiveAndEnabled) return;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !isActiveAndEnabled) return;
            MoveBy(eventData.delta.y);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
        }

        public virtual void OnScroll(PointerEventData eventData)
        {
            if (!isActiveAndEnabled) return;
            MoveBy(-eventData.scrollDelta.y * scrollSensitivity);
        }
    }

    /// <summary>Scales a canvas with the screen; nothing is scaled here.</summary>
    public class CanvasScaler : UIBehaviour
    {
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    /// <summary>Places its children in a grid of cellSize cells; only the settings are kept.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    /// <summary>
    /// Stacks its active child rects top-down by their height plus spacing, each child's
    /// anchoredPosition.y the negative distance from the top to its pivot, and sets its own height
    /// to the total. It lays out when enabled and every frame.
    /// </summary>
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void OnEngineEnable()
        {
            Layout();
        }

        internal void Layout()
        {
            RectTransform rt = (RectTransform)transform;
            float offset = 0f;
            int count = 0;
            for (int i = 0; i < rt.childCount; i++)
            {
                RectTransform child = rt.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeSelf) continue;
                float h = child.sizeDelta.y;
                if (count > 0) offset += spacing;
                child.anchoredPosition = new Vector2(child.anchoredPosition.x, -(offset + h * (1f - child.pivot.y)));
                offset += h;
                count++;
            }
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, offset);
        }
    }
}
