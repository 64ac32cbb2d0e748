using TMPro;
using UnityEngine;

public class PopUpButton : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private int id;

    private void OnEnable()
    {
        EventManager.onInitializePopUpButton.AddListener(UpdateName);
    }

    private void OnDisable()
    {
        EventManager.onInitializePopUpButton.RemoveListener(UpdateName);
    }

    /// <summary>
    /// Set button texts in multi choice pop up
    /// </summary>
    /// <param name="name"></param>
    /// <param name="id"></param>
    private void UpdateName(string name, int id)
    {
        // Every enabled button hears each broadcast; only the one whose id matches the index takes
        // the name.
        if (this.id == id)
        {
            text.text = name;
        }
    }
    /// <summary>
    /// Go to next based on button id
    /// </summary>
    public void OnClick()
    {
        // The id tells the listener which option was chosen.
        EventManager.popUpButton.Invoke(id);
    }
}
