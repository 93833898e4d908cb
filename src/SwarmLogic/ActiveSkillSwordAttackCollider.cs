/*
 * Runs a swarm's sword-skill hit area. It listens to static sword-skill, swarm-size and
 * live-mission events, keeps only those for this swarm's group or swarm id, and switches between
 * three level colliders and the sword effect. OnEnable subscribes the handlers and OnDisable
 * removes them, so they only run while the object is active. On the master client, when another
 * swarm's SwarmCollider enters the trigger, that swarm's id is recorded and one sword fight is
 * sent. hitIDs is cleared on every use event for this swarm, so each target swarm is hit at most
 * once per use.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

namespace TinyArmies.SwarmLogic
{
	public class ActiveSkillSwordAttackCollider : MonoBehaviour
	{
		public SwarmController CurrentSwarmController;

		[SerializeField]
		private ActiveSkillSwordFx swordAttackFx;
		[SerializeField]
		private Collider colliderLevel1;
		[SerializeField]
		private Collider colliderLevel2;
		[SerializeField]
		private Collider colliderLevel3;
		private ActiveSkills.ActiveSkill activeSwordSkill;

		/// <summary>
		/// Sword radius added to the parent scale in GetNewLocalScale; it is read again from
		/// Balancing on enable and on deactivation.
		/// </summary>
		private Vector3 normalScale = Vector3.one;
		private Vector3 smallScale = Vector3.one * 0.01f;

		/// <summary>
		/// Swarm ids already hit since the last use event; OnTriggerEnter checks it so a swarm that
		/// re-enters the trigger gets no second fight.
		/// </summary>
		private List<int> hitIDs = new List<int>();

		#region Mono
		private void OnEnable()
		{
			tag = "Swarm";

			normalScale = Vector3.one * Balancing.Instance.SkillSwordAttackRadius;

			// No level equals -1, so every level collider is disabled.
			EnableCollider(-1);

			// Drops any pending invoked reset before resetting the scale now.
			CancelInvoke("ResetColliderTransformScale");
			ResetColliderTransformScale();

			// On the first enable this is still null, because Start runs after OnEnable; Start
			// then does the Init.
			if (activeSwordSkill != null)
			{
				swordAttackFx.Init(activeSwordSkill.GetActiveSkillData().Stars);
			}

			ActiveSkillSword.OnUseActiveSkillSword += HandleOnUseActiveSkillSword;
			ActiveSkillSword.OnInitActiveSkillSword += HandleOnInitActiveSkillSword;
			ActiveSkillSword.OnDeactivateActiveSkillSword += HandleOnDeactivateActiveSkillSword;
			SwarmCenter.OnUpdateSwarmColliderSize += HandleOnUpdateSwarmColliderSize;

			LiveMission.LiveMissionGoldenGoat.OnPlayerBecomeGoldenGoat += HandleOnPlayerBecomeGoldenGoat;
			LiveMission.LiveMissionController.OnLiveMissionFinished += HandleOnLiveMissionFinished;
		}

		private void Start()
		{
			var group = CurrentSwarmController.ParentGroup;
			activeSwordSkill = group.GetActiveSkill(ActiveSkills.ActiveSkillType.Sword);


			if (activeSwordSkill != null)
			{
				swordAttackFx.Init(activeSwordSkill.GetActiveSkillData().Stars);
			}


		}

		private void OnDisable()
		{
			ActiveSkillSword.OnUseActiveSkillSword -= HandleOnUseActiveSkillSword;
			ActiveSkillSword.OnInitActiveSkillSword -= HandleOnInitActiveSkillSword;
			SwarmCenter.OnUpdateSwarmColliderSize -= HandleOnUpdateSwarmColliderSize;
			ActiveSkillSword.OnDeactivateActiveSkillSword -= HandleOnDeactivateActiveSkillSword;

			LiveMission.LiveMissionGoldenGoat.OnPlayerBecomeGoldenGoat -= HandleOnPlayerBecomeGoldenGoat;
			LiveMission.LiveMissionController.OnLiveMissionFinished -= HandleOnLiveMissionFinished;
		}

		private void HandleOnLiveMissionFinished(string winnerName, int winnerID)
		{
			if (activeSwordSkill != null)
			{
				swordAttackFx.Init(activeSwordSkill.GetActiveSkillData().Stars);
			}
		}

		private void HandleOnPlayerBecomeGoldenGoat(int playerId)
		{
			// If another player became the golden goat, the effect is set up again; if this group
			// did, it is stopped.
			if (CurrentSwarmController.GetGroupId() != playerId)
			{
				if (activeSwordSkill != null)
				{
					swordAttackFx.Init(activeSwordSkill.GetActiveSkillData().Stars);
				}
			}
			else
			{
				swordAttackFx.Stop();
			}
		}

		private void HandleOnDeactivateActiveSkillSword(int groupId)
		{
			if (CurrentSwarmController.GetGroupId() != groupId)
			{
				return;
			}

			// Same reset as in OnEnable: the radius is re-read, the colliders are turned off and
			// the scale is restored.
			normalScale = Vector3.one * Balancing.Instance.SkillSwordAttackRadius;
			EnableCollider(-1);
			CancelInvoke("ResetColliderTransformScale");
			ResetColliderTransformScale();
			swordAttackFx.Stop();
		}

		private void HandleOnUseActiveSkillSword(SwarmController swarmController, bool isActive, int stars)
		{
			if (CurrentSwarmController != swarmController)
			{
				return;
			}

			// Cleared on every use event for this swarm, even a deactivating one, so a new use
			// starts a fresh hit round.
			hitIDs.Clear();

			if (isActive == false)
			{
				EnableCollider(-1);
				return;
			
			}

			swordAttackFx.PlayAnimation(stars);
			// The star count picks the collider; a value outside 1 to 3 leaves all three off.
			EnableCollider(stars);
		}

		private void HandleOnInitActiveSkillSword(int groupId, ActiveSkills.ActiveSkillData activeSkillData)
		{
			if (CurrentSwarmController.GetGroupId() != groupId)
			{
				return;
			}

			activeSwordSkill = CurrentSwarmController.ParentGroup.GetActiveSkill(ActiveSkills.ActiveSkillType.Sword);
			swordAttackFx.Init(activeSkillData.Stars);
		}

		private void HandleOnUpdateSwarmColliderSize(int swarmId, float colliderSize)
		{
			if (CurrentSwarmController.GetSwarmId() != swarmId)
			{
				return;
			}

			// The given size takes the place of the grandparent scale in the formula.
			transform.localScale = GetNewLocalScale(Vector3.one * colliderSize);
		}

		private void OnTriggerEnter(Collider collider)
		{
			// Only the master client sends fights, so a single fight is sent per hit.
			if (!PhotonNetwork.isMasterClient)
			{
				return;
			}

			if (collider.gameObject.layer != LayerMask.NameToLayer("Swarm"))
			{
				return;
			}

			SwarmCollider otherCollider = collider.gameObject.GetComponent<SwarmCollider>();
			if (otherCollider == null)
			{
				return;
			}

			if (!otherCollider.gameObject.activeInHierarchy)
			{
				return;
			}

			if (CurrentSwarmController.GetSwarmId() == otherCollider.CurrentSwarmController.GetSwarmId())
			{
				return;
			}

			if (otherCollider.CurrentSwarmController.CurrentSubSwarmState == SwarmController.SubSwarmState.ApproachingAllie)
			{
				return;
			}

			if (hitIDs.Contains(otherCollider.CurrentSwarmController.GetSwarmId()))
			{
				return;
			}

			hitIDs.Add(otherCollider.CurrentSwarmController.GetSwarmId());

			// Attackers are capped by the target's boid count and the skill damage: 12 boids with
			// Damage 20 gives 12, and 30 boids gives 20.
			int numAttackingBoids = Mathf.Min(otherCollider.CurrentSwarmController.GetCurrentBoidCount(), CurrentSwarmController.ParentGroup.GetActiveSkill(ActiveSkills.ActiveSkillType.Sword).GetActiveSkillData().Damage);
			CurrentSwarmController.ParentGroup.SendFightSwarms(CurrentSwarmController.GetSwarmId(), otherCollider.CurrentSwarmController.GetSwarmId(), true, numAttackingBoids, SwarmController.FightType.Sword);
		}
		#endregion

		private void ResetColliderTransformScale()
		{
			transform.localScale = GetNewLocalScale();
		}

		private void EnableCollider(int level)
		{
			// At most one of the three colliders is on at a time.
			colliderLevel1.enabled = level == 1;
			colliderLevel2.enabled = level == 2;
			colliderLevel3.enabled = level == 3;
		}

		private Vector3 GetNewLocalScale()
		{
			// Needs a transform two levels up; it uses the grandparent's scale.
			return GetNewLocalScale(transform.parent.parent.localScale);
		}

		private Vector3 GetNewLocalScale(Vector3 parentScale)
		{
			// In order to keep the impression of a perfect sphere before, we have to account for the x-component of the swarm and calculate appropriate spherical scaling
			Vector3 scale = (parentScale + normalScale) / parentScale.x;
			// Example: parent (2,2,2) and radius (3,3,3) give (5,5,5)/2 = (2.5,2.5,2.5), then y is
			// set to 1, giving (2.5,1,2.5).
			scale.y = 1;

			return scale;
		}
	}
}
