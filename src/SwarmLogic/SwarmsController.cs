using System.Collections.Generic;
using UnityEngine;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// The battle's swarms: the swarm groups sit under this object.
    /// </summary>
    public class SwarmsController : MonoBehaviour
    {
        public static SwarmsController Instance;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// The active groups, in their order under this object.
        /// </summary>
        public List<SwarmGroupController> GetAllSwarmGroups()
        {
            return new List<SwarmGroupController>(GetComponentsInChildren<SwarmGroupController>());
        }

        public SwarmGroupController GetSwarmGroupByID(int groupId)
        {
            foreach (SwarmGroupController group in GetComponentsInChildren<SwarmGroupController>(true))
            {
                if (group.GetGroupID() == groupId)
                {
                    return group;
                }
            }
            return null;
        }

        public SwarmController GetSwarmControllerOfSwarmId(int swarmId)
        {
            foreach (SwarmController swarm in GetComponentsInChildren<SwarmController>(true))
            {
                if (swarm.GetSwarmId() == swarmId)
                {
                    return swarm;
                }
            }
            return null;
        }
    }
}
