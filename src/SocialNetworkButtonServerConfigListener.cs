/*
 * Each time the button is enabled, it is hidden or moved based on the server config flags, where 0
 * marks Facebook or Twitter as off. A Facebook or Twitter button hides itself when its own network
 * is off. It moves to otherPos when the other network is off and stays at originalPos when both
 * are on. The Buy button moves whenever either network is off. The chosen offset goes to
 * positioner, which is then rescaled.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using UnityEngine.UI;

public class SocialNetworkButtonServerConfigListener : MonoBehaviour 
{
	#region Private enums

	/// <summary>
	/// Set per button in the inspector to choose which rule OnEnable applies.
	/// </summary>
	private enum UnlockButtonMethod
    {
        Facebook,
        Twitter,
        Buy
    }

	#endregion

	#region Private variables

    [SerializeField]
    private AnchorPosition positioner;
    [SerializeField]
    private Vector2 originalPos;
    [SerializeField]
    private Vector2 otherPos;

    [SerializeField]
    private UnlockButtonMethod unlockMethod = UnlockButtonMethod.Facebook;

	#endregion	

	#region Unity Methods

    private void OnEnable()
    {
        switch(unlockMethod)
        {
            case UnlockButtonMethod.Buy:
            //If facebook and twitter both are disabled, no controll needed. Needed facebook or twitter to be deactivated for buy
            //to change position
            if(IAPServerConfig.configData.faceBook == 0 || IAPServerConfig.configData.twitter == 0)
            {
                positioner.Offset = otherPos;
            }
                else
            {
                positioner.Offset = originalPos;
            }
            break;

            case UnlockButtonMethod.Facebook:
            if(IAPServerConfig.configData.faceBook == 0)
            {
                // Deactivating here does not stop the method, so ScaleAgain below still runs on
                // the hidden button.
                this.gameObject.SetActive(false);
            }
            else if(IAPServerConfig.configData.twitter == 0)
            {
                positioner.Offset = otherPos;
            }
            else
            {
                positioner.Offset = originalPos;
            }
            break;

            case UnlockButtonMethod.Twitter:
            if(IAPServerConfig.configData.twitter == 0)
            {
                this.gameObject.SetActive(false);
            }
            else if(IAPServerConfig.configData.faceBook == 0)
            {
                positioner.Offset = otherPos;
            }
            else
            {
                positioner.Offset = originalPos;
            }
            break;
        }
        // Runs for every case, including the ones that just deactivated the object.
        positioner.ScaleAgain();
    }
	#endregion
}
