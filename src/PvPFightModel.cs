/// <summary>
/// Serializable PvP fight data holding the player's own deck and the opponent's monster deck.
/// </summary>
[System.Serializable]
public class PvPFightModel : Model {
    public MonsterStats[] deck;
    public MonsterStats[] opponent_deck;
}
