/*
 * Sets up social networks at Awake. Twitter is configured with the serialized consumer key and
 * secret, then initialised, but only when its share service is available. The Facebook SDK is
 * activated if it is already initialised; otherwise it is initialised and then activated from the
 * callback.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

public class SocialNetworkManager : MonoBehaviour 
{
	#region Serialized Variables
	
    [SerializeField]
    private string twitter_consumerKey;
    [SerializeField]
    private string twitter_secretKey;

	#endregion	

	#region Unity Methods
	
	// Use this for initialization
	void Awake()
    {
        if(NPBinding.Sharing.IsTwitterShareServiceAvailable())
        {
            TwitterSettings _twitterSetting = new TwitterSettings();
            _twitterSetting.ConsumerKey = twitter_consumerKey;
            _twitterSetting.ConsumerSecret = twitter_secretKey;
            // The settings have to be assigned before Initialise below, which is called inside the
            // log line.
            NPSettings.SocialNetworkSettings.TwitterSettings  = _twitterSetting;

            Debug.Log("Initializing Twitter: " + NPBinding.Twitter.Initialise());
        }

        // An already initialised SDK only needs the app activation event.
        if (Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.ActivateApp();
        }
        else
        {
            //Handle FB.Init
            Facebook.Unity.FB.Init(InitCallback);
        }
    }

    void InitCallback()
    {
        // The callback checks again, because Init can finish without the SDK being initialised.
        if (Facebook.Unity.FB.IsInitialized)
        {
            // Signal an app activation App Event
            Facebook.Unity.FB.ActivateApp();
        }
        else
        {
            Debug.Log("Initializing facebook failed :(");
        }
    }

	#endregion

}
