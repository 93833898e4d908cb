using UnityEngine;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// The collider of a swarm's body (layer Swarm), which attacks such as the sword hit.
    /// </summary>
    public class SwarmCollider : MonoBehaviour
    {
        public SwarmController CurrentSwarmController;
    }
}
