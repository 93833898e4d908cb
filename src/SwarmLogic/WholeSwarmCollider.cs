using UnityEngine;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// The collider around a whole swarm (layer WholeSwarm), which conquer zones react to.
    /// </summary>
    public class WholeSwarmCollider : MonoBehaviour
    {
        public SwarmController CurrentSwarmController;
    }
}
