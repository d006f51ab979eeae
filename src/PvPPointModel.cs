/// <summary>
/// Serializable point-range reward tier with start and end points plus its gifts.
/// </summary>
[System.Serializable]
public class PvPPointModel : Model
{
    public int start_point;
    public int end_point;
    public PvPGiftModel[] gifts;
}
