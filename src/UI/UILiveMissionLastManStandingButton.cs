/*
 * Cycles the camera to the next living swarm in the order SwarmsController returns them, starting
 * after the one currently followed. If no camera target exists or no living swarm comes after it,
 * the search restarts from the front. For example, with swarms A alive, B followed, C dead and D
 * alive, a click moves to D, and clicking again on D wraps back to A.
 */
using UnityEngine;
using TinyArmies.SwarmLogic;

namespace TinyArmies.UI
{
    public class UILiveMissionLastManStandingButton : MonoBehaviour
    {
        private int currentFollowSwarmGroupID;

        public void ActionOnLiveMissionLastManStandingClicked()
        {
            bool isSet = false;
            if (CameraController.Instance.FollowSwarmTarget != null)
            {
                currentFollowSwarmGroupID = CameraController.Instance.FollowSwarmTarget.GetGroupID();

                // Follow next swarm with an higher ID
                bool foundCurrent = false;
                foreach (SwarmGroupController swarm in SwarmsController.Instance.GetAllSwarmGroups())
                {
                    if (!foundCurrent)
                    {
                        if (currentFollowSwarmGroupID == swarm.GetGroupID())
                        {
                            foundCurrent = true;
                        }
                        continue;
                    }

                    if (swarm.IsAlive())
                    {
                        isSet = true;
                        CameraController.Instance.FollowSwarm(swarm, false);
                        break;
                    }
                }
            }

            // Not found, just get first alive swarm.
            if (!isSet)
            {
                // Can pick the currently followed swarm again when it is the only one alive.
                foreach (SwarmGroupController swarm in SwarmsController.Instance.GetAllSwarmGroups())
                {
                    if (swarm.IsAlive())
                    {
                        CameraController.Instance.FollowSwarm(swarm, false);
                        break;
                    }
                }
            }
        }
    }
}
