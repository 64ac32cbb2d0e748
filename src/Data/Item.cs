namespace Data
{
    [System.Serializable]
    public class Item
    {
        public int id;
        public string itemName;
    }
}
