namespace IAP
{
    /// <summary>
    /// The bought books, encrypted with CryptoUtility.
    /// </summary>
    [System.Serializable]
    public class IAPSave : SaveFileBase
    {
        public string books;
    }
}
