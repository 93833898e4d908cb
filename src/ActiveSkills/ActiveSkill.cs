namespace TinyArmies.ActiveSkills
{
    public enum ActiveSkillType { None, Sword, Schild, Dragon, Split, RangeAttack }

    public enum ActiveSkillState { CanUse, CoolDown, NotUsable }

    /// <summary>
    /// An active skill that a swarm group carries into the battle, with its card's data and its state.
    /// </summary>
    public class ActiveSkill
    {
        /// <summary>Raised as a skill's state changes, with its card's cool-down in seconds.</summary>
        public delegate void OnSkillStateChangedHandler(ActiveSkillType activeSkillType, ActiveSkillState activeSkillState, float coolDown);
        public static event OnSkillStateChangedHandler OnSkillStateChanged;

        private readonly ActiveSkillData activeSkillData;
        private ActiveSkillState activeSkillState;

        /// <summary>A skill of a broken card (no health left) cannot be used.</summary>
        public ActiveSkill(ActiveSkillData activeSkillData)
        {
            this.activeSkillData = activeSkillData;
            activeSkillState = activeSkillData.Health > 0 ? ActiveSkillState.CanUse : ActiveSkillState.NotUsable;
        }

        public ActiveSkillData GetActiveSkillData()
        {
            return activeSkillData;
        }

        public ActiveSkillState GetActiveSkillState()
        {
            return activeSkillState;
        }

        public void SetActiveSkillState(ActiveSkillState state)
        {
            activeSkillState = state;
            if (OnSkillStateChanged != null)
                OnSkillStateChanged(activeSkillData.SkillType, state, activeSkillData.CoolDown);
        }
    }
}
