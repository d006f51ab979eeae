/// <summary>
/// The answer to `/adventure`: the adventure's area map, its areas and their stories, as the
/// area list model holds them.
/// </summary>
public class AdventureModel : AreaResponse
{
}
