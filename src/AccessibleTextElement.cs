using UnityEngine;
using UnityEngine.UI;
using Data;
using Player;

[AddComponentMenu("Accessibility/UI/Accessible Text Element")]
public class AccessibleTextElement : UAP_BaseElement
{
    [SerializeField]
    TextElement element;
    //Required for accessibility purposes, designates this class with an type and adds it to the accessibility manager. This is the type of control accessibility assigns to our controls for grouping and ML use.
    private AccessibleTextElement()
    {
        m_Type = AccessibleUIGroupRoot.EUIElement.ETextElement;
    }

    protected override void AutoInitialize()
    {
        // Overwrites the serialized element with this object's TextElement.
        element = GetComponent<TextElement>();
    }

    public override void Interact()
    {
        element.Click();
    }

    public override string GetText()
    {

        // Before a node is bound, the fixed word "textbox" is read.
        if (element.Node == null) return "textbox";

        // End-of-book nodes read their characterName instead of their content.
        if (element.Node.nodeType == NodeType.EndOfBook)
        {
            return element.Node.characterName;
        }
        return element.Node.content;
    }

    public override string GetCurrentValueAsText()
    {
        Debug.Log("...");
        return GetText();
    }

    //Required to be true active in hierarchy and the reference element to be active. Practically assigned here just to the accessibility indicating this element to be on screen.
    public override bool IsElementActive()
    {
        if (!base.IsElementActive()) return false;

        if (element.Node == null) return false;

        // Only choices and end-of-book nodes reach the screen reader. All other node types are
        // skipped.
        if (element.Node.nodeType != NodeType.Choice && element.Node.nodeType != NodeType.EndOfBook) return false;

        // Hidden from navigation while a pop-up menu is open.
        if (Settings.isPopUpMenu) return false;
        
        return true;
    }

    public override bool IsInteractable()
    {
        if (element.Node == null) return false;

        return (element.Node.nodeType == NodeType.Choice || element.Node.nodeType == NodeType.EndOfBook);
    }
}
