using UnityEngine;

namespace MenuSystem
{
    /// <summary>
    /// Shows each gallery icon locked or unlocked from the gallery save whenever the gallery opens.
    /// </summary>
    public class GalleryManager : MonoBehaviour
    {
        public static string saveFileName = "Gallery";

        [SerializeField]
        private GalleryIcon[] icons;

        private void OnEnable()
        {
            // With no save yet, every icon is locked.
            GallerySave save = SaveLoadManager.LoadGame<GallerySave>(saveFileName);
            for (int i = 0; i < icons.Length; i++)
            {
                icons[i].isUnlocked = save != null && ArrayUtility.Contains(save.unlocked, icons[i].id);
                icons[i].UpdateIcon();
            }
        }
    }
}
