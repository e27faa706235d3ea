/// <summary>
/// One store price: the song id (1-based) and its price in points; filled in the scene.
/// </summary>
[System.Serializable]
public class StoreData {
    public int id_item;
    public int price_item;
}
