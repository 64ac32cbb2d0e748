using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// One story on the more-stories list, as the server sends it.
/// </summary>
[System.Serializable]
public class MoreGameData
{
    public string name;
    public string description;
    public bool isReleased;
    public Sprite icon;
    public string google_url;
    public string ios_url;
}

/// <summary>
/// Server settings for the more-stories list and the social buttons. On enable it takes the
/// cached copy from the "MoreGames" save and asks the server again; the answer replaces the cache
/// and raises "OnUpdateImage". Without an answer the cache stays in use.
/// </summary>
public class IAPServerConfig : ScriptableObject
{
    /// <summary>
    /// The server's JSON: the two social flags (0 hides that button) and the stories.
    /// </summary>
    [System.Serializable]
    public class ConfigData
    {
        public int faceBook;
        public int twitter;
        public MoreGameData[] moreGameData = new MoreGameData[0];
    }

    public static ConfigData configData = new ConfigData();

    private const string saveFileName = "MoreGames";

    [SerializeField]
    private string url = "http://127.0.0.1:8765/moregames.json";

    public MoreGames cachedData = new MoreGames();

    public bool isSynced;

    private void OnEnable()
    {
        MoreGames save = SaveLoadManager.LoadGame<MoreGames>(saveFileName);
        if (save != null)
        {
            cachedData = save;
        }
        if (cachedData.data != null)
        {
            configData = new ConfigData();
            configData.faceBook = cachedData.faceBook;
            configData.twitter = cachedData.twitter;
            configData.moreGameData = cachedData.data;
        }
        Resync();
    }

    /// <summary>
    /// isSynced is false until the server answers or fails.
    /// </summary>
    public void Resync()
    {
        isSynced = false;
        UnityWebRequest request = UnityWebRequest.Get(url);
        request.SendWebRequest().completed += (AsyncOperation operation) => OnResponse(request);
    }

    private void OnResponse(UnityWebRequest request)
    {
        if (request.result == UnityWebRequest.Result.Success)
        {
            configData = JsonUtility.FromJson<ConfigData>(request.downloadHandler.text);
            cachedData.faceBook = configData.faceBook;
            cachedData.twitter = configData.twitter;
            cachedData.data = configData.moreGameData;
            SaveLoadManager.SaveGame(cachedData, saveFileName);
            isSynced = true;
            EventManager.TriggerEvent("OnUpdateImage");
        }
        else
        {
            isSynced = true;
            Debug.Log("More games server: " + request.error + ". Using the cached list.");
        }
        request.Dispose();
    }
}
