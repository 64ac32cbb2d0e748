/*
 * Static text colours shared by every TextElement: OnPress and OnRelease read the story and choice
 * pairs, and outline variants sit beside them.
 */
using UnityEngine;
using Data;

public class TextElementSettings : MonoBehaviour
{
    public static Color storyNormal = new Color32(98, 48, 48, 255);
    public static Color storyPressed = new Color32(98, 48, 48, 255);
    public static Color choiceNormal = new Color32(98, 48, 48, 255);
    public static Color choicePressed = new Color32(98, 48, 48, 255);

    public static Color choiceNormalOutline = new Color32(84, 49, 49, 255);
    public static Color choicePressedOutline = new Color32(63, 36, 36, 255);
}
