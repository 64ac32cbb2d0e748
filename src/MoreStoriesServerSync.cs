/*
 * Builds the more-stories list from the server config's cached data and opens it. A click first
 * checks the cache: an empty cache or an empty list shows a connection error and asks for a
 * resync, and a pending sync shows a wait message. Only when all checks pass are the old entries
 * destroyed, one MoreStoriesLoader made per cached game, and the menu loaded. Every new entry is
 * wired to the same navigator panel, image, description and store button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using MenuSystem;

[System.Serializable]
public class MoreGames : SaveFileBase
{
    public int faceBook;
    public int twitter;
    // Null while nothing has been cached.
    public MoreGameData[] data;
}

public class MoreStoriesServerSync : MonoBehaviour
{
    // Scriptable config
    public IAPServerConfig serverConfig;

    // Selection panel
    public ListScale list;
    public MenuLoader loader;
    public MoreStoriesLoader prefab;
    public Menu otherStoriesMenu;

    // Navigator
    public MoreStoriesNavigator navigator;
    [Space(10)]
    [Header("Navigator attribute")]
    public Image image;
    public TextMeshProUGUI descriptionText;
    public RectTransform panel;
    public GetMoreGamesButton button;

    public void OnClick() {
        // Null is checked before Length, which would throw on a null array; an empty list is
        // treated as a failure as well.
        if (serverConfig.cachedData.data == null) {
            EventManager.popUpEvent.Invoke("Could not connect to the server. Please try again later", null, PopUpType.LongText, new string[] { "OK" });
            serverConfig.Resync();
            return;
        }
        else if (!serverConfig.isSynced) {
            EventManager.popUpEvent.Invoke("Connecting to the server. Please try again later", null, PopUpType.LongText, new string[] { "OK" });
            return;
        }
        else if(serverConfig.cachedData.data.Length == 0) {
            EventManager.popUpEvent.Invoke("Could not connect to the server. Please try again later", null, PopUpType.LongText, new string[] { "OK" });
            serverConfig.Resync();
            return;
        }
        // Construct the menu only if the cache Data is not null
        ConstructMenu();
        // Runs after ConstructMenu, so the menu opens with the new entries already in place.
        loader.OnClick();
    }

    void ConstructMenu() {
        // Destroy any existing menu items
        MoreStoriesLoader[] oldLoaders = list.GetComponentsInChildren<MoreStoriesLoader>();

        for (int i = 0; i < oldLoaders.Length; i++) {
            // Destroy takes effect at the end of the frame, but these entries are already absent
            // from the new children array and navigator list.
            Destroy(oldLoaders[i].gameObject);
        }

        // Construct a new menu items
        LayoutChildren[] children = new LayoutChildren[serverConfig.cachedData.data.Length];
        List<MoreStoriesLoader> loaders = new List<MoreStoriesLoader>();

        for (int i = 0; i < serverConfig.cachedData.data.Length; i++) {
            MoreStoriesLoader newButton = Instantiate(prefab);
            newButton.transform.SetParent(list.transform);

            // Set position;
            RectTransform rect = newButton.GetComponent<RectTransform>();
            // Reset after parenting, so each entry starts at its anchor before ListScale receives
            // the children.
            rect.anchoredPosition = Vector2.zero;

            // Assign list scale children
            children[i].rect = rect;
            // Each entry's layout slot takes 0.8 of the screen scale with 0.01 spacing.
            children[i].screenScalePercentage = 0.8f;
            children[i].spacingScalePercentage = 0.01f;

            // Assign navigator variables
            newButton.element.image = image;
            newButton.element.description = descriptionText;
            newButton.element.panel = panel;
            newButton.titleText.text = serverConfig.cachedData.data[i].name;
            newButton.index = i;
            newButton.isReleased = serverConfig.cachedData.data[i].isReleased;
            newButton.element.button = button;
            newButton.menuToLoad = otherStoriesMenu;
            // Icon
            if (serverConfig.cachedData.data[i].icon != null) {
                newButton.bookCover = serverConfig.cachedData.data[i].icon;
                newButton.icon.sprite = serverConfig.cachedData.data[i].icon;
            }

            newButton.title = serverConfig.cachedData.data[i].name;
            newButton.description = serverConfig.cachedData.data[i].description;
            newButton.buyLinkAndroid = serverConfig.cachedData.data[i].google_url;
            newButton.buyLinkIOS = serverConfig.cachedData.data[i].ios_url;

            loaders.Add(newButton);
            // Display runs for every entry, so after the loop the shared panel and CurIndex show
            // the last game, e.g. index 4 of 5.
            newButton.Display();
        }

        list.Children = children;
        // Replaces the navigator's list so that its bounds match the new entries.
        navigator.loaders = loaders.ToArray();
    }

}
