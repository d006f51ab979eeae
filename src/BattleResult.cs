/// <summary>
/// Battle outcomes numbered 1 to 3; the default value 0 names none of them.
/// </summary>
public enum BattleResult
{
  WIN = 1,
  LOSE = 2,
  ESCAPE = 3
}
