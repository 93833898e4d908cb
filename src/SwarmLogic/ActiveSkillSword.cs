using TinyArmies.ActiveSkills;

namespace TinyArmies.SwarmLogic
{
	/// <summary>
	/// The sword skill's events: a use (on or off) by a swarm with its star level, the skill set up
	/// for a group, and the skill taken from a group.
	/// </summary>
	public class ActiveSkillSword
	{
		public delegate void OnUseActiveSkillSwordHandler(SwarmController swarmController, bool isActive, int stars);
		public static event OnUseActiveSkillSwordHandler OnUseActiveSkillSword;

		public delegate void OnInitActiveSkillSwordHandler(int groupId, ActiveSkillData activeSkillData);
		public static event OnInitActiveSkillSwordHandler OnInitActiveSkillSword;

		public delegate void OnDeactivateActiveSkillSwordHandler(int groupId);
		public static event OnDeactivateActiveSkillSwordHandler OnDeactivateActiveSkillSword;
	}
}
