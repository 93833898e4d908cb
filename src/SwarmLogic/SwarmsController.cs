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

        public delegate void OnSwarmGroupActivationChangedHandler(int swarmGroupId, bool isActive);
        public static event OnSwarmGroupActivationChangedHandler OnSwarmGroupActivationChanged;

        /// <summary>
        /// Raised by a swarm group as it joins (is switched on) or leaves the battle.
        /// </summary>
        internal static void SwarmGroupActivationChanged(int swarmGroupId, bool isActive)
        {
            if (OnSwarmGroupActivationChanged != null)
            {
                OnSwarmGroupActivationChanged(swarmGroupId, isActive);
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        public delegate void OnPlayerSwarmHitCriticalHandler(float delay);

        /// <summary>
        /// A critical hit by the local player's swarm (raised by the fight code); its text shows after
        /// delay seconds.
        /// </summary>
        public static event OnPlayerSwarmHitCriticalHandler OnPlayerSwarmHitCritical;

        /// <summary>
        /// Stops (or restarts) the scripts of every swarm of the battle, as while a hint is read.
        /// </summary>
        public void FrezzeSwarms(bool freeze)
        {
            foreach (SwarmController swarm in GetComponentsInChildren<SwarmController>(true))
            {
                swarm.enabled = !freeze;
            }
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
