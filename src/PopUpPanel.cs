using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One kind of pop-up. PopUpManager activates it and calls Show; any pop-up button press closes
/// it.
/// </summary>
public class PopUpPanel : MonoBehaviour
{
    public Image icon;
    [SerializeField]
    private TextMeshProUGUI message;

    private void OnEnable()
    {
        EventManager.popUpButton.AddListener(OnPopUpButton);
    }

    private void OnDisable()
    {
        EventManager.popUpButton.RemoveListener(OnPopUpButton);
    }

    public void Show(string message)
    {
        this.message.text = message;
    }

    private void OnPopUpButton(int id)
    {
        gameObject.SetActive(false);
    }
}
