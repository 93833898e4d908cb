using UnityEngine;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// The centre of a swarm, scaled to the swarm's radius; the swarm's colliders sit under it.
    /// </summary>
    public class SwarmCenter : MonoBehaviour
    {
        public delegate void OnUpdateSwarmColliderSizeHandler(int swarmId, float colliderSize);
        public static event OnUpdateSwarmColliderSizeHandler OnUpdateSwarmColliderSize;

        /// <summary>
        /// Takes the radius of the swarm's strength (Balancing.SwarmRadius) and tells the listeners.
        /// </summary>
        public void UpdateSwarmColliderSize(SwarmController swarmController)
        {
            float colliderSize = Balancing.Instance.SwarmRadius[swarmController.GetSwarmStrength() - 1];
            transform.localScale = Vector3.one * colliderSize;

            if (OnUpdateSwarmColliderSize != null)
            {
                OnUpdateSwarmColliderSize(swarmController.GetSwarmId(), colliderSize);
            }
        }
    }
}
