/// <summary>
/// Box lock state and box kinds, each kind reachable by a capitalised or a lowercase name.
/// </summary>
internal enum BoxStatus
{
  LOCKED  = 0x00,
  CLEARED = 0x01, // 00000001
  MONSTER_DEAD = CLEARED,
}

internal enum BoxType
{
  Entrance          = 1,
  Monster           = 2,
  Pumpkin           = 3,
  Boss              = 4,
  RarePumpkin       = 5,
  StrongerMonster   = 6,
  Exit              = 9,
  /// <summary>
  /// The aliases share values, e.g. box_door and Entrance are both 1.
  /// </summary>
  monster = Monster, boss = Boss, evolve = StrongerMonster, pumpkin = Pumpkin, legendary_pumpkin = RarePumpkin, box_door = Entrance, win = Exit,
}
