/// <summary>
/// Dungeon progress values where LEVEL_03 equals LEVEL_01|LEVEL_02 in bits and CLEARED is a
/// separate bit, value 4.
/// </summary>
public enum DungeonStatus
{
  LOCKED = 0,
  LEVEL_01 = 0x01, // 00000001
  LEVEL_02 = 0x02, // 00000010
  LEVEL_03 = 0x03, // 00000011
  CLEARED  = 0x04, // 00000100
}
