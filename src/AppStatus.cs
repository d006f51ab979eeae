/// <summary>
/// App states with fixed values 1, 2 and 5; no member has the value 0.
/// </summary>
public enum AppStatus
{
  NORMAL = 1,
  MAINTENANCE = 2,
  UPGRADE = 5,
}
