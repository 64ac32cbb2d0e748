using UnityEngine;
using Evmerex.CheckPointSystem;
using Evmerex;

public class AccessibleCheckPoints : UAP_BaseElement
{
    public Evmerex.CheckPointSystem.CheckPointButton checkPoint;

    /// <summary>
    /// Tags the checkpoint as a generic element for the manager.
    /// </summary>
    private AccessibleCheckPoints()
    {
        m_Type = AccessibleUIGroupRoot.EUIElement.EOther;
    }

    //The standard "interaction" with the custom control is a simple press, this is triggered when select is pressed on the assigned elements and the access message blocked for "Press"
    public override void Interact()
    {
        // A screen-reader press carries no pointer data, so null is passed.
        checkPoint.OnPointerClick(null);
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
        return checkPoint != null;
    }

    protected override void AutoInitialize()
    {
        base.AutoInitialize();
        // Replaces any inspector value with this object's CheckPointButton. Without one it is
        // null, and the element is not interactable.
        checkPoint = GetComponent<CheckPointButton>();
    }
}
