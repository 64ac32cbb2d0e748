/*
 * Store-link button in the more-stories panel; unreleased stories show at half alpha, and a click
 * on them opens nothing. On a released story, a click either runs the parental gate or, with lock
 * off, raises a successful MoreGames parental event itself, so the gate opener handles both paths
 * the same way. Press and release swap the sprites and text colors.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Firebase.Analytics;
using TMPro;

public class GetMoreGamesButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    [SerializeField]
    private Sprite norm;
    [SerializeField]
    private Sprite pressed;
    [SerializeField]
    private Image image;

    private bool isReleased;
    public string url;
    public string bookName;
    public MoreGamesPostParentalGateOpener gateOpener;
    public Color buttonTextColor;
    public Color buttonPressedTextColor;
    public TextMeshProUGUI text;

    /// <summary>
    /// Setting it recolors at once; OnEnable and OnPointerUp repeat the same colors because a press
    /// changes them.
    /// </summary>
    public bool IsReleased
    {
        get
        {
            return isReleased;
        }
        set
        {
            isReleased = value;
            if(isReleased)
            {
                image.color = Color.white;
                text.color = buttonTextColor;
            }
            else {
                image.color = new Color(1, 1, 1, 0.5f);
                text.color = new Color(buttonTextColor.r, buttonTextColor.g, buttonTextColor.b, 0.5f);
            }

        }

    }

    private void OnEnable() {
        image.sprite = norm;
        if (IsReleased)
        {
            image.color = Color.white;
            text.color = buttonTextColor;
        }
        else
        {
            image.color = new Color(1, 1, 1, 0.5f);
            text.color = new Color(buttonTextColor.r, buttonTextColor.g, buttonTextColor.b, 0.5f);
        }
    }

    public void OnPointerClick()
    {
        // Copied even for unreleased stories and before the gate can fire, so the opener already
        // holds the url when the success event arrives.
        gateOpener.url = url;
        if (IsReleased)
        {
            if (Settings.parentalLock)
            {
                ParentalGateManager.SetActive(true, ParentalEventType.MoreGames);
            }
            else
            {
                EventManager.parentalGateEvent.Invoke(true, ParentalEventType.MoreGames);
            }
        }
        // Logged on every click, whether the story is released or not.
        FirebaseAnalytics.LogEvent("Get_More_Games", "Book", bookName);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        image.sprite = norm;
        if (IsReleased)
        {
            image.color = Color.white;
            text.color = buttonTextColor;
        }
        else
        {
            image.color = new Color(1, 1, 1, 0.5f);
            text.color = new Color(buttonTextColor.r, buttonTextColor.g, buttonTextColor.b, 0.5f);
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        image.sprite = pressed;
        // Unreleased buttons keep their half-alpha text while pressed; only the sprite changes.
        if (IsReleased)
        {
            text.color = buttonPressedTextColor;
        }
        else
        {
            text.color = new Color(buttonTextColor.r, buttonTextColor.g, buttonTextColor.b, 0.5f);
        }

    }
}
