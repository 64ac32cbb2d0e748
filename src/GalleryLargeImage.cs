using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full view of a gallery image, on the object's own Image. It grows out of the pressed icon to a
/// square of the screen's short side in the middle of the screen. Settings.isGalleryImage is set
/// while it is shown.
/// </summary>
public class GalleryLargeImage : MonoBehaviour
{
    [SerializeField]
    private float growTime = 0.3f;

    private Image image;
    private RectTransform rect;
    private Coroutine growRoutine;

    /// <summary>
    /// startPos is the icon's world (screen) position and size its sizeDelta.
    /// </summary>
    public void Display(Vector3 startPos, Vector2 size, Sprite sprite)
    {
        if (image == null)
        {
            image = GetComponent<Image>();
            rect = GetComponent<RectTransform>();
        }
        image.sprite = sprite;
        Settings.isGalleryImage = true;

        if (growRoutine != null)
        {
            StopCoroutine(growRoutine);
        }
        growRoutine = StartCoroutine(Grow(startPos, size));
    }

    IEnumerator Grow(Vector3 startPos, Vector2 startSize)
    {
        float dim = Mathf.Min(Screen.width, Screen.height, Scaler.PCWidth);
        Vector3 endPos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, startPos.z);
        Vector2 endSize = new Vector2(dim, dim);

        float t = 0;
        while (t < growTime)
        {
            float k = t / growTime;
            rect.position = Vector3.Lerp(startPos, endPos, k);
            rect.sizeDelta = Vector2.Lerp(startSize, endSize, k);
            yield return null;
            t += Time.deltaTime;
        }
        rect.position = endPos;
        rect.sizeDelta = endSize;
        growRoutine = null;
    }

    /// <summary>
    /// Called by the close button.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
        Settings.isGalleryImage = false;
    }

    private void OnDisable()
    {
        Settings.isGalleryImage = false;
        growRoutine = null;
    }
}
