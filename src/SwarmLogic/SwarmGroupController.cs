using System.Collections.Generic;
using UnityEngine;
using TinyArmies.ActiveSkills;
using TinyArmies.LiveMission;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// A player's (or bot's) swarm group: its id (the player's id), colour and active skills, with
    /// its swarms under its object.
    /// </summary>
    public class SwarmGroupController : Photon.MonoBehaviour
    {
        [SerializeField]
        private int groupID;

        public Color GroupColor = Color.white;

        [SerializeField]
        private List<ActiveSkillData> activeSkillData = new List<ActiveSkillData>();

        private readonly List<ActiveSkill> activeSkills = new List<ActiveSkill>();

        public bool IsGoldenGoat { get; private set; }

        private void Awake()
        {
            foreach (ActiveSkillData data in activeSkillData)
            {
                activeSkills.Add(new ActiveSkill(data));
            }
        }

        private void OnEnable()
        {
            LiveMissionGoldenGoat.OnPlayerBecomeGoldenGoat += HandleOnPlayerBecomeGoldenGoat;
            LiveMissionController.OnLiveMissionFinished += HandleOnLiveMissionFinished;
            SwarmsController.SwarmGroupActivationChanged(groupID, true);
        }

        private void OnDisable()
        {
            LiveMissionGoldenGoat.OnPlayerBecomeGoldenGoat -= HandleOnPlayerBecomeGoldenGoat;
            LiveMissionController.OnLiveMissionFinished -= HandleOnLiveMissionFinished;
            SwarmsController.SwarmGroupActivationChanged(groupID, false);
        }

        private void HandleOnPlayerBecomeGoldenGoat(int playerId)
        {
            IsGoldenGoat = playerId == groupID;
        }

        private void HandleOnLiveMissionFinished(string winnerName, int winnerId)
        {
            IsGoldenGoat = false;
        }

        #region Live missions

        public delegate void OnPlayerKilledHandler(int victimId, int killerId, bool victimWasPlayer, SwarmController.HitByType hitByType);
        public static event OnPlayerKilledHandler OnPlayerKilled;

        /// <summary>
        /// A human player's group: its id is that of a player in the room (a bot's is not).
        /// </summary>
        public bool IsPlayerGroup()
        {
            return System.Array.Exists(PhotonNetwork.playerList, p => p.ID == groupID);
        }

        #endregion

        public int GetGroupID()
        {
            return groupID;
        }

        public ActiveSkill GetActiveSkill(ActiveSkillType skillType)
        {
            return activeSkills.Find(s => s.GetActiveSkillData().SkillType == skillType);
        }

        /// <summary>
        /// Sent to all clients as NetworkSwarmGroup.SendFightSwarms sends it; its RequestFightSwarms
        /// on this object receives it.
        /// </summary>
        public void SendFightSwarms(int swarmID1, int swarmID2, bool isSwarmStunned, int damageOverride = -1, SwarmController.FightType fightType = SwarmController.FightType.Direct)
        {
            PhotonNetwork.RPC(photonView, "RequestFightSwarms", PhotonTargets.All, false, swarmID1, swarmID2, isSwarmStunned, damageOverride, (byte)fightType);
        }
    }
}
