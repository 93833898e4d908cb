/*
 * Skill button for the Range Attack that also changes its look while the camera is zoomed out for
 * aiming. While enabled, it listens to ActiveSkillRangeAttack events. A non-hero zoom-out switches
 * to the zoomed look, and a fire by the local player's own group or an abort for the local
 * player's ID switches back. SetZoomState alone decides which images show, and the cool-down uses
 * a LiveMission value during the Arrow Festival.
 */
using UnityEngine;
using UnityEngine.UI;
using TinyArmies.ActiveSkills;
using TinyArmies.SwarmLogic;
using TinyArmies.LiveMission;

namespace TinyArmies.UI
{
	public class UISkillRangeAttackButton : UISkillButton
	{
		[SerializeField]
		private	Image	rangeAttackCancelImage = null;

		private	bool	isZoomOutActive = false;

		public UISkillRangeAttackButton()
		{}

		public override void UseButton()
		{
			SwarmGroupController.Instance.UseActiveSkill(ActiveSkillType.RangeAttack);
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			// Deactivate the zoom out gui unless the range attack is selected
			if (!SkillCardController.Instance.GetCurrentSelectedSkillTypes().Contains(ActiveSkillType.RangeAttack))
				SetZoomState(false);

			// OnDisable removes these same subscriptions, so a disabled button does not react to
			// aiming events.
			ActiveSkillRangeAttack.OnZoomOutCameraForRangeAttack	+= HandleOnZoomOutCameraForRangeAttack;
			ActiveSkillRangeAttack.OnRangeAttackFired				+= HandleOnRangeAttackFired;
			ActiveSkillRangeAttack.OnRangeAttackAborted				+= HandleOnRangeAttackAborted;
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			ActiveSkillRangeAttack.OnZoomOutCameraForRangeAttack	-= HandleOnZoomOutCameraForRangeAttack;
			ActiveSkillRangeAttack.OnRangeAttackFired				-= HandleOnRangeAttackFired;
			ActiveSkillRangeAttack.OnRangeAttackAborted				-= HandleOnRangeAttackAborted;
		}

		protected override void EnableButton()
		{
			base.EnableButton();
			// Becoming usable again always leaves the zoomed look, so no cancel image stays from
			// an earlier aim.
			SetZoomState(false);
		}
		protected override void StartCoolDown()
		{
			ActiveSkill activeSkill = SwarmGroupController.Instance.GetActiveSkill(ActiveSkillType.RangeAttack);
			int defaultRangeAttackCoolDown = activeSkill.GetActiveSkillData().CoolDown;

			// Special case: Range Attack is configured differently during LiveMission "Arrow Festival"
			CoolDown = (LiveMissionController.Instance.GetCurrentLiveMissionType() == LiveMissionType.ArrowFestival) ? 
				Balancing.Instance.LiveMissionRangeAttackCoolDown : defaultRangeAttackCoolDown;

			base.StartCoolDown();
		}

		protected override void Awake()
		{
			SkillButtonType = ActiveSkillType.RangeAttack;
			base.Awake();
		}

		private void HandleOnZoomOutCameraForRangeAttack(bool isHeroRangeAttack, int zoomFactor)
		{
			// A zoom-out for a hero's range attack leaves this button unchanged.
			if (isHeroRangeAttack)
				return;

			SetZoomState(true);
		}

		private void HandleOnRangeAttackFired(Vector3 origin, int groupID, bool isMine, bool isPlayerGroup)
		{
			if (!isPlayerGroup || !isMine)
				return;

			SetZoomState(false);
		}

		private void HandleOnRangeAttackAborted(int groupID, bool isMine, bool isPlayerGroup)
		{
			// Only an abort whose group ID equals the local Photon player's ID resets the look.
			if (groupID != PhotonNetwork.player.ID)
				return;

			SetZoomState(false);
		}

		private void SetZoomState(bool isZoomOut)
		{
			isZoomOutActive = isZoomOut;
			normalImage.gameObject.SetActive(!isZoomOutActive);
			frameImage.gameObject.SetActive(!isZoomOutActive);
			// Example: zoomed out while CanUse, the normal and frame images hide and the cancel
			// image shows; zoomed out in any other state, none of the three shows.
			rangeAttackCancelImage.gameObject.SetActive(isZoomOutActive && CurrentActiveSkillState == ActiveSkillState.CanUse);
		}
	}
}
