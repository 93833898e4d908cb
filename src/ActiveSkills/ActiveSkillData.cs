using System;

namespace TinyArmies.ActiveSkills
{
    /// <summary>
    /// A skill card: its skill, star level and the boids its hit takes.
    /// </summary>
    [Serializable]
    public class ActiveSkillData
    {
        public ActiveSkillType SkillType;
        public int Stars;
        public int Damage;
        /// <summary>Unix time at which the card's running upgrade is done (0: none).</summary>
        public int UpgradeEndTime;

        public TimeSpan GetUpgradeTimeLeft()
        {
            TimeSpan left = Helpers.TimeFromUnixTimestamp(UpgradeEndTime) - TimeController.GetServerOrLocalUtcTime();
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }
    }
}
