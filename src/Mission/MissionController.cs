using UnityEngine;

namespace TinyArmies.Mission
{
    /// <summary>
    /// The player's missions; the current one counts the deeds that the battle reports.
    /// </summary>
    public class MissionController : MonoBehaviour
    {
        public static MissionController Instance;

        [SerializeField]
        private Mission currentMission;

        private void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Counts the amount towards the current mission when it asks for this type and target and
        /// is not done yet.
        /// </summary>
        public void CheckMission(MissionType type, MissionTarget target, int amount)
        {
            if (currentMission == null || currentMission.IsDone() || currentMission.Type != type || currentMission.Target != target)
            {
                return;
            }

            currentMission.Progress += amount;
        }
    }
}
