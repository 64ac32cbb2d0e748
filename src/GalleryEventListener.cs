/*
 * Opens the large gallery image when the gallery event fires. It activates the image before
 * passing the start position, size and sprite, so Display runs on an active object.
 */
using UnityEngine;
using MenuSystem;
using UnityEngine.Events;
public class GalleryEventListener : MonoBehaviour
{

    public GalleryLargeImage largeImage;

    private void OnEnable()
    {
        EventManager.galleryEvent.AddListener(Display);
    }

    private void OnDisable()
    {
        EventManager.galleryEvent.RemoveListener(Display);
    }

    private void Display(Vector3 startPos, Vector2 size, Sprite sprite)
    {
        largeImage.gameObject.SetActive(true);
        largeImage.Display(startPos, size, sprite);
    }
}
