namespace TinyArmies.ActiveSkills
{
    public enum ActiveSkillType { None, Sword, Schild, Dragon, Split, RangeAttack }

    /// <summary>
    /// An active skill that a swarm group carries into the battle, with its card's data.
    /// </summary>
    public class ActiveSkill
    {
        private readonly ActiveSkillData activeSkillData;

        public ActiveSkill(ActiveSkillData activeSkillData)
        {
            this.activeSkillData = activeSkillData;
        }

        public ActiveSkillData GetActiveSkillData()
        {
            return activeSkillData;
        }
    }
}
