using UnityEngine;
using TMPro;

[AddComponentMenu("Accessibility/UI/Accessible Header")]

public class AccessibleHeader : UAP_BaseElement
{
    /// <summary>
    /// Appended to every read, so "Settings" is spoken as "Settings. To go back to previous
    /// screen...".
    /// </summary>
    string message = ". To go back to previous screen locate the back button in the upper left corner.";
    private AccessibleHeader()
    {
        m_Type = AccessibleUIGroupRoot.EUIElement.ELabel;
    }

    //Required to be true "isActiveAndEnabled" to activate. In this case adding to the condition that the element needs to also check that the custom control is also active
    public override bool IsElementActive()
    {
        if (!base.IsElementActive())
        {
            return false;
        }

        TextMeshProUGUI label = GetLabel();

        if (label != null)
        {
            // A label that exists but is hidden or disabled makes the header inactive. With no
            // label found, it stays active.
            return label.gameObject.activeInHierarchy && label.enabled;
        }

        return true;
    }

    //Within this method it is required to return TRUE for the label to be found and placed in the accessible object's label
    public override bool AutoFillTextLabel()
    {
        return true;
    }

    //A simple return of the extracted text from the element called, or if that is returning false, returning the text assigned within the accessible element's inspector window. Also returning an additional message telling the user how to return to the previous screen.
    public override string GetText()
    {
        if (!m_TryToReadLabel)
        {
            return m_Text + message;
        }
        TextMeshProUGUI label = GetLabel();

        if (label != null)
        {
            return label.text + message;
        }

        return m_Text + message;
    }

    private TextMeshProUGUI GetLabel()
    {
        TextMeshProUGUI element = null;

        //If we have a normal reference element, get the normal text
        if (m_ReferenceElement != null)
        {
            element = m_ReferenceElement.GetComponent<TextMeshProUGUI>();
        }
        //Setup up a simple rule for reading the label text component if the original control is not set
        if (m_NameLabel != null)
        {
            element = m_NameLabel.GetComponent<TextMeshProUGUI>();
        }

        if (element == null)
        {
            element = GetComponent<TextMeshProUGUI>();
        }

        return element;
    }

    protected override void AutoInitialize()
    {
        //Required for label reading, check the setting for "read label = true"
        if (m_TryToReadLabel)
        {
            TextMeshProUGUI label = GetLabel();

            if (label != null)
            {
                // Caches the found label so later GetLabel calls read the same text object.
                m_NameLabel = label.gameObject;
            }
        }
        else
        {
            m_NameLabel = null;
        }
    }
}
