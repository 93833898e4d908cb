/*
 * Specialises the capture point as a mercenary camp. It takes its capture and cooldown times from
 * Balancing. On capture it hands soldierValue extra boids to the owner's swarm before the base
 * cooldown starts, and reports mission progress when the local player captured it.
 */
using UnityEngine;

using Photon;
using TinyArmies.SwarmLogic;

namespace TinyArmies.ConquerObject
{
    public class MercenaryCamp : ConquerObject
    {
        [SerializeField]
        private int soldierValue = 5;

        /// <summary>
        /// Added at runtime in Awake and left disabled until SetIndicatorActivity(true).
        /// </summary>
        private TinyArmies.UI.IndicatorPositionReporter indicatorPositionReporter;

        public void SetIndicatorActivity(bool setToActive)
        {
            indicatorPositionReporter.enabled = setToActive;
        }

        void Awake()
        {
            this.ObjectType = ConquerObject.Type.MercenaryCamp;
            // Replaces the base 20 s and 10 s defaults; Balancing.Instance must already exist when
            // Awake runs.
            this.TimeCoolDown = TinyArmies.SwarmLogic.Balancing.Instance.CoolDownMercenaryCamp;
            this.TimeToConquer = TinyArmies.SwarmLogic.Balancing.Instance.ConquerTimeMercenaryCamp;

            indicatorPositionReporter = gameObject.AddComponent<TinyArmies.UI.IndicatorPositionReporter>();
            if (indicatorPositionReporter)
            {
                indicatorPositionReporter.IndiciatorType = TinyArmies.UI.SwarmIndicatorController.IndicatorType.LiveMissionMercenaryCamp;
                SetIndicatorActivity(false);
            }
        }

        protected override void FinishConquer()
        {
            base.FinishConquer();
            // CoolDown after the base call means the capture was accepted rather than refused to a
            // golden goat; only the client whose player ID equals the owner counts the mission.
            if (this.CurrentOwner == PhotonNetwork.player.ID && ConquerState == ConquerState.CoolDown)
            {
                if (TinyArmies.Mission.MissionController.Instance != null)
                {
                    TinyArmies.Mission.MissionController.Instance.CheckMission(TinyArmies.Mission.MissionType.MapProp, TinyArmies.Mission.MissionTarget.Camp, 1);
                }
            }
        }

        protected override void UseObjectEffect()
        {
            // Only the first owner swarm in the list gets the soldierValue boids, placed at the
            // camp's position.
            foreach (SwarmController s in CurrentSwarms)
            {
                if (s == null)
                {
                    continue;
                }

                if (s.GetGroupId() == CurrentOwner)
                {
                    s.AddBoidsFromMercenary(soldierValue, new Vector3[]{transform.position}, true, false);
                    break;
                }
            }

            base.UseObjectEffect();
        }

        /// <summary>
        /// Ends a running cooldown at once, reopening the camp and letting swarms inside start a
        /// new capture; outside CoolDown it does nothing.
        /// </summary>
        public void Reset()
        {
            if(ConquerState == ConquerState.CoolDown)
            {
                EndCoolDown();
            }
        }
    }
}
