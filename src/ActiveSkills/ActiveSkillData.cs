using System;

namespace TinyArmies.ActiveSkills
{
    /// <summary>
    /// A skill card: its skill, star level, the boids its hit takes, cool-down and health.
    /// </summary>
    [Serializable]
    public class ActiveSkillData
    {
        public ActiveSkillType SkillType;
        /// <summary>The card's id (hero skill cards are found by it), its cool-down in seconds and its health (0: broken).</summary>
        public int Id;
        public int CoolDown;
        public int Health;

        /// <summary>The card's health as a share of Balancing.MaxSkillHealth.</summary>
        public float GetCurrentHealthProgress()
        {
            return (float)Health / SwarmLogic.Balancing.Instance.MaxSkillHealth;
        }

        public int Stars;
        public int Damage;
        /// <summary>Unix time at which the card's running upgrade is done (0: none).</summary>
        public int UpgradeEndTime;

        public TimeSpan GetUpgradeTimeLeft()
        {
            return Helpers.TimeFromUnixTimestamp(UpgradeEndTime) - TimeController.GetServerOrLocalUtcTime();
        }
    }
}
