using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace MenuSystem
{
    /// <summary>
    /// The shared detail panel a more-stories entry writes its story into.
    /// </summary>
    [System.Serializable]
    public class MoreStoriesElement
    {
        public Image image;
        public TextMeshProUGUI description;
        public RectTransform panel;
        public GetMoreGamesButton button;
    }
}
