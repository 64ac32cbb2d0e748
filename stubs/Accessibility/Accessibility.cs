// Stand-in for the UI Accessibility Plugin (UAP_BaseElement, UAP_AccessibilityManager,
// AccessibleUIGroupRoot). Not the real plugin: no screen reader is rebuilt. The manager's state is
// a set of host-facing flags, all off by default.
using UnityEngine;

/// <summary>
/// Holds the element kinds the manager groups elements by.
/// </summary>
public class AccessibleUIGroupRoot
{
    public enum EUIElement
    {
        EButton,
        ELabel,
        ETextElement,
        ECheckBox,
        EOther
    }
}

/// <summary>
/// An element the screen reader reads and presses. Subclasses override what they need.
/// </summary>
public class UAP_BaseElement : MonoBehaviour
{
    [SerializeField]
    protected AccessibleUIGroupRoot.EUIElement m_Type = AccessibleUIGroupRoot.EUIElement.EButton;
    /// <summary>The UI control this element stands for.</summary>
    [SerializeField]
    protected GameObject m_ReferenceElement = null;
    /// <summary>The object whose label text is read.</summary>
    [SerializeField]
    protected GameObject m_NameLabel = null;
    /// <summary>The text read when no label is read.</summary>
    [SerializeField]
    protected string m_Text = "";
    [SerializeField]
    protected bool m_TryToReadLabel = true;

    void Awake()
    {
        AutoInitialize();
    }

    /// <summary>The element's press; the base does nothing.</summary>
    public virtual void Interact()
    {
    }

    /// <summary>Whether the element is on screen: enabled and its object active in the hierarchy.</summary>
    public virtual bool IsElementActive()
    {
        return isActiveAndEnabled && gameObject.activeInHierarchy;
    }

    public virtual bool IsInteractable()
    {
        return false;
    }

    /// <summary>Whether the label text is found and filled in for the element.</summary>
    public virtual bool AutoFillTextLabel()
    {
        return false;
    }

    /// <summary>The text read for the element.</summary>
    public virtual string GetText()
    {
        return m_Text;
    }

    /// <summary>The element's current value as read; the base reads its text.</summary>
    public virtual string GetCurrentValueAsText()
    {
        return GetText();
    }

    /// <summary>Finds what the element needs; called from Awake. The base does nothing.</summary>
    protected virtual void AutoInitialize()
    {
    }
}

/// <summary>
/// The screen reader's state, as host-facing flags (all false by default).
/// </summary>
public static class UAP_AccessibilityManager
{
    /// <summary>Host-facing: the plugin is enabled.</summary>
    public static bool Enabled;
    /// <summary>Host-facing: the screen reader is running.</summary>
    public static bool Active;
    /// <summary>Host-facing: disabled interactable elements are read too.</summary>
    public static bool SpeakDisabledInteractables;

    public static bool IsEnabled()
    {
        return Enabled;
    }

    public static bool IsActive()
    {
        return Active;
    }

    public static bool GetSpeakDisabledInteractables()
    {
        return SpeakDisabledInteractables;
    }
}
