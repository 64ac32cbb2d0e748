/*
 * Choice button on the parental gate that shows a number. A single-touch click on an actual button
 * broadcasts whether it holds the right answer, tagged with the gate's current event type, and
 * then closes the gate.
 */
using UnityEngine;
using TMPro;

public class ParentalGateButton : MonoBehaviour
{

    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private bool isButton;
    private RectTransform rect;
    private int val;
    [SerializeField]
    private Vector2 refPos;
    [SerializeField]
    private Vector2 refSize;
    [SerializeField]
    private bool isAnswer;

    // Getters and setters
    public TextMeshProUGUI Text
    {
        get { return text; }
        set { text = value; }
    }
    public int Val
    {
        get { return val; }
        set
        {
            val = value;
            // Keeps the label in step with the value, e.g. -7 shows as "-7".
            text.text = string.Empty + val;
        }
    }

    public bool IsAnswer
    {
        get { return isAnswer; }
        set { isAnswer = value; }
    }

    // Event function
    public void OnPointerClick() {
        // Two or more touches are ignored, as are instances not marked as buttons.
        if (Input.touchCount > 1 || !isButton) // Get rid of multitouches
            return;
        EventManager.parentalGateEvent.Invoke(isAnswer, ParentalGateManager.instance.EventType);
        ParentalGateManager.SetActive(false, ParentalGateManager.instance.EventType);
    }
}
