using UnityEngine;

namespace TinyArmies.LiveMission
{
    /// <summary>
    /// Runs the live missions of a battle.
    /// </summary>
    public class LiveMissionController : MonoBehaviour
    {
        public delegate void OnLiveMissionFinishedHandler(string winnerName, int winnerId);
        public static event OnLiveMissionFinishedHandler OnLiveMissionFinished;
    }
}
