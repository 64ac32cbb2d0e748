using UnityEngine;

/// <summary>
/// Places its rect at Offset times the shortest of screen width, height and PCWidth, on enable,
/// on "OnScreenFlip" and when ScaleAgain is called.
/// </summary>
public class AnchorPosition : MonoBehaviour
{
    [SerializeField]
    private Vector2 offset;

    private RectTransform rect;

    public Vector2 Offset
    {
        get { return offset; }
        set { offset = value; }
    }

    private void OnEnable()
    {
        EventManager.StartListening("OnScreenFlip", ScaleAgain);
        ScaleAgain();
    }

    private void OnDisable()
    {
        EventManager.StopListening("OnScreenFlip", ScaleAgain);
    }

    public void ScaleAgain()
    {
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }
        float dim = Mathf.Min(Screen.width, Screen.height, Scaler.PCWidth);
        rect.anchoredPosition = offset * dim;
    }
}
