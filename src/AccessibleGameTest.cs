/*
 * Writes to the Unity console, on click, whether the accessibility manager reports itself enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccessibleGameTest : MonoBehaviour {

    public void OnClick()
    {
        Debug.Log(UAP_AccessibilityManager.IsEnabled());
    }
}
