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
    }
}
