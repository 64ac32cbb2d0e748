/*
 * On click, passes its serialized scene name to MenuManager.LoadScene, without touching overlay or
 * selection state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Firebase.Analytics;


namespace MenuSystem
{
    public class SceneLoader : MonoBehaviour
    {
        [SerializeField]
        private string sceneToLoad;

        public void OnClick()
        {
            MenuManager.LoadScene(sceneToLoad);
        }
    }
}
