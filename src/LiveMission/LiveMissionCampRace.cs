/*
 * Live mission won by the first player to conquer TargetValue mercenary camps, each camp counting
 * once per player. The local conquest handler forwards only conquests by swarm groups this client
 * owns, through the controller's camp race event; AddConqueredMercenaryCamp then removes the camp
 * from that player's pending list, scores it and runs Evaluate. Camp indicators are shown on start
 * and hidden on destroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TinyArmies.SwarmLogic;
using TinyArmies.ConquerObject;

namespace TinyArmies.LiveMission
{
    public class LiveMissionCampRace : LiveMission
	{

        /// <summary>
        /// Maps a player id to the photon view ids of camps that player has not yet scored; entries
        /// are filled lazily from BattlefieldInfo.
        /// </summary>
        Dictionary<int, List<int>> mercenaryCampIDs = new Dictionary<int, List<int>>();

        public LiveMissionCampRace() : base()
        {       
        }

        public void AddConqueredMercenaryCamp(int playerID, int conqueredPhotonID)
        {
            DebugController.Log("### LiveMissionCampRace - HandleOnObjectSuccessfulConquered - conqueredPhotonID: " + conqueredPhotonID);

            if (!mercenaryCampIDs.ContainsKey(playerID))
            {
                // A player seen for the first time gets the battlefield's camp list, so their
                // first conquest of any camp can score.
                mercenaryCampIDs.Add(playerID, BattlefieldInfo.Instance.GetMercenaryCampPhotonViewIDs());
            }

            // A camp already gone from the list was counted before, so it scores no more.
            if (!mercenaryCampIDs[playerID].Remove(conqueredPhotonID))
                return;

            // Hide camp indicator card for local user
            if (PhotonNetwork.player.ID == playerID)
            {
                // Other players' conquests still score below, but only the local player's own
                // indicator for this camp is hidden.
                BattlefieldInfo.Instance.SetMercenaryCampIndicatorActivity(conqueredPhotonID, false);
            }

            LiveMissionScore.AddScore(playerID, 1);

            Evaluate();
        }

        public override void StartLiveMission(bool setEndTime)
        {
            // Dictionary.Add throws on a duplicate key, so this expects no entry yet for the local
            // player when the mission starts.
            mercenaryCampIDs.Add(PhotonNetwork.player.ID, BattlefieldInfo.Instance.GetMercenaryCampPhotonViewIDs());

            ConquerObject.ConquerObject.OnObjectSuccessfulConquered += HandleOnObjectSuccessfulConquered;

            SetMercenaryCampIndicatorsActivity(true);

            base.StartLiveMission(setEndTime);
        }

        public override void Destroy()
        {
            ConquerObject.ConquerObject.OnObjectSuccessfulConquered -= HandleOnObjectSuccessfulConquered;

            SetMercenaryCampIndicatorsActivity(false);

            base.Destroy();
        }

        protected override void FinishMission(int winnerID)
        {
            ConquerObject.ConquerObject.OnObjectSuccessfulConquered -= HandleOnObjectSuccessfulConquered;

            base.FinishMission(winnerID);
        }

        /// <summary>
        /// The camps' indicators show while the race runs (on every client; the master ends it everywhere).
        /// </summary>
        private static void SetMercenaryCampIndicatorsActivity(bool setToActive)
        {
            // Passing true includes inactive camps, so camps whose objects are disabled get their
            // indicator set as well.
            foreach (MercenaryCamp camp in BattlefieldInfo.Instance.GetComponentsInChildren<MercenaryCamp>(true))
            {
                camp.SetIndicatorActivity(setToActive);
            }
        }

        protected override void Evaluate()
        {
            Dictionary<int, int> score = LiveMissionScore.GetCurrentScore();
            foreach (KeyValuePair<int, int> kvp in score)
            {
                if (kvp.Value >= LiveMissionData.TargetValue)
                {
                    FinishMission(kvp.Key);
                    break;
                }
            }
        }

        #region ConquerObject Events

        private void HandleOnObjectSuccessfulConquered(int conquererId, ConquerObject.ConquerObject.Type objectType, Vector3 origin, int conqueredPhotonID)
        {
            if (objectType != ConquerObject.ConquerObject.Type.MercenaryCamp)
                return;

            foreach(SwarmGroupController swarmGroupControl in SwarmsController.Instance.GetAllSwarmGroups())
            {
                if(swarmGroupControl.GetGroupID() == conquererId)
                {
                    // A conquest by a group owned by another client returns here, so only the
                    // owning client sends the event; a conquerer id matching no group passes
                    // through.
                    if(!swarmGroupControl.photonView.isMine)
                    {
                        return;
                    }
                }
            }

            if (!mercenaryCampIDs.ContainsKey(conquererId))
            {
                mercenaryCampIDs.Add(conquererId, BattlefieldInfo.Instance.GetMercenaryCampPhotonViewIDs());
            }

            // This handler leaves the list unchanged, so a repeated conquest before
            // AddConqueredMercenaryCamp removes the id can send again; its Remove check keeps the
            // camp from scoring twice.
            if (mercenaryCampIDs.ContainsKey(conquererId) && !mercenaryCampIDs[conquererId].Contains(conqueredPhotonID))
                return;

            // SEND EVENT
            liveMissionController.SendOnLiveMissionCampRaceConquerEvent(LiveMissionType, conquererId, conqueredPhotonID);
        }
        #endregion
    }

}
