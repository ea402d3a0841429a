/// <summary>
/// チューニング種別
/// </summary>
public enum TuningTypes
{
    /// <summary>
    /// 通常
    /// </summary>
    Normal = 0,
    /// <summary>
    /// スイープ
    /// </summary>
    Sweep = 1,
}
