/// <summary>
/// Touch State
/// </summary>
public enum TouchState 
{
    /// <summary>
    /// nothing is 0, so a default TouchState holds no touch phase.
    /// </summary>
    nothing,
    None = nothing,
    begin,      // 押し始めた瞬間
    move,       // 活動中
    stationary, // ただ押しているだけ(current.x/current.y は変化無し)
    end,        // 離した瞬間
    cancel      // キャンセル
}
