/*
 * Shows the time left in the current chapter as "-mm:ss", refreshed every second by a coroutine
 * and on "UpdateTimer" events. It reads the chapter's total when enabled and on "StartReading",
 * and sizes and places itself from the screen when enabled and on "OnScreenFlip".
 */
using UnityEngine;
using TMPro;
using Player;

public class PlayerTimer : MonoBehaviour 
{
    [SerializeField]
    private float arrowSizeFactor = 0.11975f;
    
    [SerializeField]
    private TextMeshProUGUI text;
    private RectTransform rect;

    [SerializeField]
    private Vector2 refArrowSize;

    private float totaltime;
    private int min;
    private int sec;

    /// <summary>
    /// A single instance is reused for every one-second wait.
    /// </summary>
    WaitForSeconds waitForSecond = new WaitForSeconds(1);
    /// <summary>
    /// Fraction of the smallest of screen width, height and PCWidth used as the gap in Rescale.
    /// </summary>
    private float offset = 0.01f;

    private void OnEnable()
    {
        EventManager.StartListening("StartReading", UpdateTotalTime);
        EventManager.StartListening("UpdateTimer", UpdateTime);
        EventManager.StartListening("OnScreenFlip", Rescale);
        Rescale();
        UpdateTotalTime();
        StartCoroutine(Timer());
    }

    private void OnDisable()
    {
        EventManager.StopListening("StartReading", UpdateTotalTime);
        EventManager.StopListening("UpdateTimer", UpdateTime);
        EventManager.StopListening("OnScreenFlip", Rescale);
    }

    System.Collections.IEnumerator Timer()
    {
        while (true)
        {
            UpdateTime();
            yield return waitForSecond;
        }
    }

    private void UpdateTotalTime()
    {
        try
        {
            // Any failure leaves the total at zero, which hides the counter.
            totaltime = PlayerManager.GetChapter(PlayerManager.instance.readingProgress.chapterId).totalPlayTime;
        }
        catch (System.Exception)
        {
            totaltime = 0;
        }
    }

    private void UpdateTime()
    {
        // Blank when there is no usable total or playback has gone past it.
        if (totaltime < 1 || BaseNodePlayer.PlayTime > totaltime)
        {
            text.text = string.Empty;
        }
        else
        {
            float time = totaltime - BaseNodePlayer.PlayTime;
            // For example, a total of 125.4 with 10 seconds played leaves 115.4, which rounds to
            // 115 and shows as "-01:55".
            min = Mathf.RoundToInt(time) / 60;
            sec = Mathf.RoundToInt(time) % 60;
            
            text.text = $"-{min:00}:{sec:00}";
        }
    }

    private void Rescale()
    {
        if (rect == null)
        {
            rect = GetComponent<RectTransform>();
        }

        // The arrow width follows the smallest of screen width, height and PCWidth, and the height
        // keeps the aspect ratio of refArrowSize.
        float width = Mathf.Min(Screen.width, Screen.height, Scaler.PCWidth) * arrowSizeFactor;
        float height = width * refArrowSize.y / refArrowSize.x;
        rect.sizeDelta = new Vector2(width * 1.5f, height);

        float m = Mathf.Min(Screen.width, Screen.height);
        m = Mathf.Min(m, Scaler.PCWidth);
        // Places the timer one arrow width plus twice the gap to the left of its anchor. For
        // example, with m = 1000 the width is 119.75 and x is −119.75 − 20 = −139.75.
        rect.anchoredPosition = new Vector2(-width + (-offset * m * 2), 0);
    }
}
