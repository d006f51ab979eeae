/// <summary>
/// What a battle is started with: the player's monsters against the enemies. The state that
/// starts a battle hands it to BattleState (the dojo's practice, a PvP fight).
/// </summary>
public class BattleData
{
	public MonsterStats[] monsters;
	public MonsterStats[] enemies;
}
