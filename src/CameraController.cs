using TinyArmies.SwarmLogic;
using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// The battle camera: it keeps its offset to the first living swarm of the group it follows, at
	/// once or gliding there by Balancing.CameraInterpolationSpeed each frame.
	/// </summary>
	public class CameraController : MonoBehaviour
	{
		public static CameraController Instance;

		[SerializeField]
		private Vector3 offset = new Vector3(0f, 30f, -20f);

		private bool glide;

		public SwarmGroupController FollowSwarmTarget { get; private set; }

		public void FollowSwarm(SwarmGroupController swarmGroup, bool glide)
		{
			FollowSwarmTarget = swarmGroup;
			this.glide = glide;
		}

		private void Awake()
		{
			Instance = this;
		}

		private void LateUpdate()
		{
			SwarmController swarm = FollowSwarmTarget != null ? FollowSwarmTarget.GetComponentInChildren<SwarmController>() : null;
			if (swarm != null)
				transform.position += (swarm.transform.position + offset - transform.position) * (glide ? Balancing.Instance.CameraInterpolationSpeed : 1f);
		}
	}
}
