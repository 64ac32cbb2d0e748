using UnityEngine;
using Player;

public class AccessiblePauseButton : UAP_BaseElement
{
    public PauseButton button;

    private AccessiblePauseButton()
    {
        // Tags the pause button as a generic element for the manager.
        m_Type = AccessibleUIGroupRoot.EUIElement.EOther;
    }

    //The standard "interaction" with the custom control is a simple press, this is triggered when select is pressed on the assigned elements and the access message blocked for "Press"
    public override void Interact()
    {
        // A screen-reader press carries no pointer data, so null is passed.
        button.OnPointerClick(null);
    }

    //Required to be true "isActiveAndEnabled" to activate. In this case adding to the condition that the element needs to also check that the custom control is also active
    public override bool IsElementActive()
    {
        if (!base.IsElementActive())
        {
            return false;
        }

        if (m_ReferenceElement != null && m_ReferenceElement.gameObject.activeInHierarchy == false)
        {
            return false;
        }

        if (UAP_AccessibilityManager.GetSpeakDisabledInteractables() == false && IsInteractable() == false)
        {
            return false;
        }


        return true;
    }

    //Assigns all access messages to this method, in this case simply checks if the custom control is being present and active
    public override bool IsInteractable()
    {
        return button != null;
    }

    protected override void AutoInitialize()
    {
        base.AutoInitialize();
        // Overwrites the inspector value with this object's PauseButton. If there is none,
        // IsInteractable returns false.
        button = GetComponent<PauseButton>();
    }
}
