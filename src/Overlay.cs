using UnityEngine;
using TMPro;

/// <summary>
/// Header and corner buttons drawn over every scene. Like EventManager, the first instance in
/// Awake survives scene loads and later copies destroy themselves; with none, GlobalOverlay is
/// null.
/// </summary>
public class Overlay : MonoBehaviour
{
    public static Overlay GlobalOverlay;

    public enum OverlayButtons { Checkpoint, Share, Back, Info }

    [SerializeField]
    private TextMeshProUGUI header;
    // One per OverlayButtons value, in its order.
    [SerializeField]
    private GameObject[] buttons;

    private void Awake()
    {
        if (GlobalOverlay == null)
        {
            GlobalOverlay = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void UpdateHeader(string text)
    {
        header.text = text;
    }

    public void SetActive(OverlayButtons button, bool isActive)
    {
        buttons[(int)button].SetActive(isActive);
    }
}
