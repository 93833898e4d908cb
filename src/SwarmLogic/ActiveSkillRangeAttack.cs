using UnityEngine;

namespace TinyArmies.SwarmLogic
{
	/// <summary>
	/// The range attack's events: the camera zooms out while an attack is aimed (a hero's or a card's,
	/// by its zoom factor), a group fires it from a point, or gives the aiming up.
	/// </summary>
	public class ActiveSkillRangeAttack
	{
		public delegate void OnZoomOutCameraForRangeAttackHandler(bool isHeroRangeAttack, int zoomFactor);
		public static event OnZoomOutCameraForRangeAttackHandler OnZoomOutCameraForRangeAttack;

		public delegate void OnRangeAttackFiredHandler(Vector3 origin, int groupID, bool isMine, bool isPlayerGroup);
		public static event OnRangeAttackFiredHandler OnRangeAttackFired;

		public delegate void OnRangeAttackAbortedHandler(int groupID, bool isMine, bool isPlayerGroup);
		public static event OnRangeAttackAbortedHandler OnRangeAttackAborted;

		public static void Aim(bool isHeroRangeAttack, int zoomFactor)
		{
			if (OnZoomOutCameraForRangeAttack != null) OnZoomOutCameraForRangeAttack(isHeroRangeAttack, zoomFactor);
		}

		public static void Fire(SwarmGroupController group, Vector3 origin)
		{
			if (OnRangeAttackFired != null) OnRangeAttackFired(origin, group.GetGroupID(), group.photonView.isMine, group.IsPlayerGroup());
		}

		public static void Abort(SwarmGroupController group)
		{
			if (OnRangeAttackAborted != null) OnRangeAttackAborted(group.GetGroupID(), group.photonView.isMine, group.IsPlayerGroup());
		}
	}
}
