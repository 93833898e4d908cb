namespace TinyArmies.LiveMission
{
    /// <summary>
    /// The kinds of live mission; None while no mission runs.
    /// </summary>
    public enum LiveMissionType
    {
        None,
        LastManStanding,
        ArrowFestival,
        CampRace,
        GoldenGoat,
        MineMarathon
    }
}
