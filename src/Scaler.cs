/*
 * Base for screen-dependent layout. While enabled it subscribes Rescale to "OnScreenFlip", runs
 * the subclass enable and disable hooks, and rescales once on enable. PCWidth and IpadWidth give
 * the width of a 16:9 or 4:3 screen at the current height, e.g. 1080 and 1440 for a height of
 * 1920.
 */
using UnityEngine;
using UnityEngine.Events;

public class Scaler : MonoBehaviour
{
    private const float PHONE_RATIO = 16f / 9f;
    private const float IPAD_RATIO = 4f / 3f;

    public static float PCWidth
    {
        get
        {
            return Screen.height / PHONE_RATIO;
        }
    }

    public static float IpadWidth
    {
        get
        {
            return Screen.height / IPAD_RATIO;
        }
    }

    private void OnEnable()
    {
        EventManager.StartListening("OnScreenFlip", Rescale);
        // The hook runs before the first Rescale, so setup done in it is ready for that call.
        ScalerOnEnable();

        Rescale();
    }

    private void OnDisable()
    {
        EventManager.StopListening("OnScreenFlip", Rescale);
        ScalerOnDisable();
    }

    protected virtual void Rescale()
    {

    }
    protected virtual void ScalerOnEnable()
    {

    }
    protected virtual void ScalerOnDisable()
    {

    }
}
