/*
 * Shows a story button as locked or unlocked based on the saved "unlocked" file, which is re-read
 * each time the button is enabled. Locked dims the button, icon and text to the same partial
 * alpha. The inherited normal and pressed colors get that alpha too, so later presses keep the dim
 * look. PlayAdditionalContentButton reads Locked to refuse play.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Firebase.Analytics;
using System.Linq;

public class StoryUnlockButtonHandler : ButtonPressColorChanger
{
    private bool locked;
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Image buttonImage;
    [SerializeField]
    private string bookName;

    private void OnEnable() {
        UnlockContentFile unlockedFile = SaveLoadManager.LoadGame<UnlockContentFile>("unlocked");
        // No save file means nothing has been unlocked yet.
        if (unlockedFile == null) {
            Locked = true;
        }
        else if (ArrayUtility.Contains(unlockedFile.booksUnlocked, bookName)) {
            Locked = false;
        }
        else {
            Locked = true;
        }
    }

    public bool Locked {
        get { return locked; }
        set {
            locked = value;
            ChangeVisual();
        }
    }

    void ChangeVisual() {
        Color lockedColor = new Color(1, 1, 1, 0.47843137f);
        Color unlockedColor = Color.white;
        buttonImage.color = locked ? lockedColor : unlockedColor;
        iconImage.color = locked ? lockedColor : unlockedColor;
        if (locked) {
            // Only the alpha changes; the RGB of the inherited colors is kept.
            normColor = new Color(normColor.r, normColor.g, normColor.b, lockedColor.a);
            pressedColor = new Color(pressedColor.r, pressedColor.g, pressedColor.b, lockedColor.a);
        }
        else {
            normColor = new Color(normColor.r, normColor.g, normColor.b, 1f);
            pressedColor = new Color(pressedColor.r, pressedColor.g, pressedColor.b, 1f);
        }
        text.color = normColor;

    }
}
