/*
 * Sets the button's highlighted and pressed sprites from a node's avatars, and routes taps on the
 * avatar by node type. Illustrations open the ending display through the node pool, choices jump
 * to their node, and other nodes raise the character sound event.
 */
using Audio;
using Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TextElementIcon : MonoBehaviour, IPointerClickHandler
{
    Node node;
    Button button;

    public Node Node
    {
        get
        {
            return node;
        }
        set
        {
            node = value;

            // The Button is fetched on first assignment and cached. The assigned value must not be
            // null.
            if (button == null)
            {
                button = GetComponent<Button>();
            }

            // A non-illustration node missing either avatar leaves the button's previous sprite
            // state unchanged.
            if (node.avatar == null || node.avatarPressed == null)
            {
                if (node.nodeType != NodeType.Illustration)
                {
                    return;
                }
            }

            if (node.nodeType == NodeType.Illustration)
            {
                if (node.avatar != null)
                {

                    // An illustration with an avatar uses it for both states; one without an
                    // avatar falls through and gets null sprites.
                    SpriteState spriteState = new SpriteState();
                    spriteState.highlightedSprite = node.avatar;
                    spriteState.pressedSprite = node.avatar;
                    button.spriteState = spriteState;
                    return;
                }
            }

            SpriteState newState = new SpriteState();
            newState.highlightedSprite = node.avatar;
            newState.pressedSprite = node.avatarPressed;
            button.spriteState = newState;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (node.nodeType == NodeType.Illustration)
        {
            EventManager.TriggerEvent("OnPageFlip");
            // node.index must be a valid index into the pool's elements.
            Player.NodePool._Instance.elements[node.index].DisplayEnding();
            return;
        }
        if (node.nodeType == NodeType.Choice)
        {
            EventManager.goToIdEvent.Invoke(node.id, GoToNodeCaller.ChoiceElement);
            return;
        }
        EventManager.characterSoundEvent.Invoke(node.characterName, node.location);

    }
}
