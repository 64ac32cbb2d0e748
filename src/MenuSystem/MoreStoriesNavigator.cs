/*
 * Steps the shared more-stories panel left or right through its loaders. CurIndex is static and is
 * also written by each loader's Display.
 */
using UnityEngine;
using UnityEngine.UI;
using MenuSystem;
using TMPro;
namespace MenuSystem {
    public class MoreStoriesNavigator : MonoBehaviour {
        public MoreStoriesLoader[] loaders;
        public GameObject leftArrow;
        public GameObject rightArrow;
        static int curIndex = 0;
        public static int CurIndex
        {
            get { return curIndex; }
            set { curIndex = value; }
        }

        private void OnEnable() {
            RefreshArrows();
        }


        public void Navigate(int direction) {
            // Only -1 and 1 move; other values skip the switch but still refresh the arrows and
            // fire "OnScreenFlip". Out-of-range steps are ignored, e.g. a -1 at index 0 gives -1,
            // and nothing changes.
            int nextID = CurIndex + direction;

            switch (direction) {
                case -1:
                    if (nextID > -1) {
                        loaders[nextID].Display();
                        CurIndex = nextID;
                    }
                    break;
                case 1:
                    if (nextID < loaders.Length) {
                        loaders[nextID].Display();
                        CurIndex = nextID;
                    }
                    break;
            }
            RefreshArrows();
            EventManager.TriggerEvent("OnScreenFlip");
        }


        
        void RefreshArrows() {
            // With 3 loaders, index 2 hides the right arrow and index 0 hides the left.
            rightArrow.SetActive(CurIndex < loaders.Length - 1);
            leftArrow.SetActive(CurIndex > 0);
        }
    }
}
