/// <summary>
/// Pumpkin result kinds; Candy sits apart at 100 from the others at 1 to 3.
/// </summary>
public enum DungeonResultPumpkinType
{
  Seed = 1,
  Crystal = 2,
  Monster = 3,
  Candy = 100
}
