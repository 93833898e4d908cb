using System;

namespace TinyArmies
{
    /// <summary>
    /// One team of the league season, as the balancing lists them.
    /// </summary>
    [Serializable]
    public class LeagueTeam
    {
        public int TeamId;
        public string TeamName;
        public string TeamImageUrl;
        public int MemberCount;
        public int TeamScore;
    }
}
