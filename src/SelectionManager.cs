using UnityEngine;

/// <summary>
/// Carries the player's choices between scenes: whether a story starts anew or resumes from
/// the save, and which book is being bought.
/// </summary>
public class SelectionManager : MonoBehaviour
{
    public static SelectionManager instance;

    public static bool StartNewGame = true;

    public IAP.IAPProduct BookToPurchase;

    private void Awake()
    {
        instance = this;
    }
}
