using System.Collections;
using TinyArmies.ActiveSkills;

namespace TinyArmies.SwarmLogic
{
	/// <summary>
	/// The sword skill's events: a use (on or off) by a swarm with its star level, the skill set up
	/// for a group, and the skill taken from a group; raised as a group takes its cards and strikes.
	/// </summary>
	public class ActiveSkillSword
	{
		public delegate void OnUseActiveSkillSwordHandler(SwarmController swarmController, bool isActive, int stars);
		public static event OnUseActiveSkillSwordHandler OnUseActiveSkillSword;

		public delegate void OnInitActiveSkillSwordHandler(int groupId, ActiveSkillData activeSkillData);
		public static event OnInitActiveSkillSwordHandler OnInitActiveSkillSword;

		public delegate void OnDeactivateActiveSkillSwordHandler(int groupId);
		public static event OnDeactivateActiveSkillSwordHandler OnDeactivateActiveSkillSword;

		/// <summary>The group takes its sword card (null: it has none) as the match starts.</summary>
		public static void Init(int groupId, ActiveSkillData activeSkillData)
		{
			if (activeSkillData == null)
			{
				if (OnDeactivateActiveSkillSword != null) OnDeactivateActiveSkillSword(groupId);
			}
			else if (OnInitActiveSkillSword != null)
			{
				OnInitActiveSkillSword(groupId, activeSkillData);
			}
		}

		/// <summary>Every swarm of the group strikes: its zone is on for one frame at the card's star level, then off again.</summary>
		public static IEnumerator Strike(SwarmGroupController group, int stars)
		{
			SwarmController[] swarms = group.GetComponentsInChildren<SwarmController>();
			foreach (SwarmController swarm in swarms)
			{
				if (OnUseActiveSkillSword != null) OnUseActiveSkillSword(swarm, true, stars);
			}
			yield return null;
			foreach (SwarmController swarm in swarms)
			{
				if (OnUseActiveSkillSword != null) OnUseActiveSkillSword(swarm, false, stars);
			}
		}
	}
}
