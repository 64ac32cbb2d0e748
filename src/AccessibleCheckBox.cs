using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Accessibility/UI/Accessible UAP_AccessibleCheckBox")]

public class AccessibleCheckBox : UAP_BaseElement
{
    //For accessibility purposes, a new accessible element class needs to contain the original UI element of the custom control
    public SettingsCheckMark checkMark;

    /// <summary>
    /// Runs for every instance Unity creates and tags the element as a checkbox for the manager.
    /// </summary>
    private AccessibleCheckBox()
    {
        m_Type = AccessibleUIGroupRoot.EUIElement.ECheckBox;
    }

    //The standard "interaction" with the custom control is a simple press, this is triggered when select is pressed on the assigned elements and the access message blocked for "Press"
    public override void Interact()
    {
        // A screen-reader press carries no pointer data, so null is passed.
        checkMark.OnPointerUp(null);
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

        // Unless the manager speaks disabled interactables, a box without checkMark is skipped.
        if (UAP_AccessibilityManager.GetSpeakDisabledInteractables() == false && IsInteractable() == false)
        {
            return false;
        }


        return true;
    }

    //Assigns all access messages to this method, in this case simply checks if the custom control is being present and active
    public override bool IsInteractable()
    {
        return checkMark != null;
    }
}
