namespace TinyArmies
{
    /// <summary>
    /// A player statistic, e.g. the one a competition counts.
    /// </summary>
    public enum PlayerStatsType
    {
        None,
        PlayedMinutes,
        KcalBurned
    }
}
