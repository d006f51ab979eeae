/// <summary>
/// Named record that pairs two int arrays, pointIndexes and pointCounts.
/// </summary>
public struct Element
{
    public string name;
    public int[] pointIndexes;
    public int[] pointCounts;
}
