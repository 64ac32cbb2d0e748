/*
 * Base for menu buttons; OnClick does nothing here, and subclasses override it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Firebase.Analytics;

namespace MenuSystem {
    public class MenuButton : MonoBehaviour {

        public virtual void OnClick() { }
    }
}
