using UnityEngine;

namespace MenuSystem
{
    /// <summary>
    /// A screen that MenuManager opens by id through MenuPool. Its title goes into the overlay
    /// header when it is opened.
    /// </summary>
    public class Menu : MonoBehaviour
    {
        public int id;
        public string title;
        public Color backgroundColor;
    }
}
