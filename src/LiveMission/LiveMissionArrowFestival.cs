/*
 * Live mission won by the first swarm group to land TargetValue ranged kills on other groups. It
 * hooks SwarmGroupController.OnPlayerKilled on start and drops that hook on finish or destroy,
 * alongside the base class's activation handling.
 */
using UnityEngine;
using System.Collections.Generic;
using TinyArmies.SwarmLogic;
using TinyArmies.ConquerObject;

namespace TinyArmies.LiveMission
{
    public class LiveMissionArrowFestival : LiveMission
	{
        public LiveMissionArrowFestival() : base()
        {
        }
            
        public override void StartLiveMission(bool setEndTime)
        {
            SwarmGroupController.OnPlayerKilled += HandleOnPlayerKilled;

            base.StartLiveMission(setEndTime);

        }

		public override void Destroy()
		{
            SwarmGroupController.OnPlayerKilled -= HandleOnPlayerKilled;

            base.Destroy();
		}
			
		protected override void FinishMission(int winnerID)
		{
            SwarmGroupController.OnPlayerKilled -= HandleOnPlayerKilled;
            base.FinishMission(winnerID);
        }

        protected override void Evaluate()
        {
            Dictionary<int, int> score = LiveMissionScore.GetCurrentScore();
            foreach (KeyValuePair<int, int> kvp in score)
            {
                if (kvp.Value >= LiveMissionData.TargetValue)
                {
                    FinishMission(kvp.Key);
                    // Only the first group found at or above the target is passed to
                    // FinishMission.
                    break;
                }
            }
        }

        #region SwarmGroup Events

        private void HandleOnPlayerKilled(int victimid, int killerid, bool victimwasplayer, SwarmController.HitByType hitByType)
        {
            if (hitByType != SwarmController.HitByType.RangeAttack) return;

            if (victimid == killerid) return;

            // With TargetValue 10, a killer on 9 reaching 10 here makes Evaluate finish the
            // mission with that killer as winner.
            LiveMissionScore.AddScore(killerid, 1);

            Evaluate();
        }
        #endregion
    }

}
