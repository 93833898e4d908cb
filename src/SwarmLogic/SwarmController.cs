using System.Collections.Generic;
using UnityEngine;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// One swarm (army) of a swarm group: its id, its boids and its state in the battle. It sits
    /// directly under its group's object; its SwarmCenter with the colliders sits under it.
    /// </summary>
    public class SwarmController : MonoBehaviour
    {
        public enum SubSwarmState { Idle, ApproachingAllie }

        public enum HitByType { Direct, RangeAttack }

        public enum FightType { Direct, Sword }

        public delegate void OnSwarmDestroyedHandler(int swarmId, Vector3 origin);
        public static event OnSwarmDestroyedHandler OnSwarmDestroyed;

        [SerializeField]
        private int swarmId;

        public int BoidCount;

        public GameObject SwarmBottom;

        public SubSwarmState CurrentSubSwarmState;

        public SwarmGroupController ParentGroup { get; private set; }

        public bool IsGoldenGoat { get { return ParentGroup.IsGoldenGoat; } }

        private void Awake()
        {
            ParentGroup = transform.parent.GetComponent<SwarmGroupController>();
        }

        private void Start()
        {
            UpdateSwarmColliderSize();
        }

        public int GetSwarmId()
        {
            return swarmId;
        }

        public int GetGroupId()
        {
            return ParentGroup.GetGroupID();
        }

        public int GetCurrentBoidCount()
        {
            return BoidCount;
        }

        /// <summary>
        /// Strength 1..10: a swarm of strength s holds up to Balancing.MaxCollectableBoids[s - 1]
        /// boids; more than the last entry stays at the top strength.
        /// </summary>
        public int GetSwarmStrength()
        {
            List<int> maxBoids = Balancing.Instance.MaxCollectableBoids;
            int strength = 1;
            while (strength < maxBoids.Count && BoidCount > maxBoids[strength - 1])
            {
                strength++;
            }
            return strength;
        }

        /// <summary>
        /// The origins and the two flags only steer how the new boids come in (art and sound, not
        /// rebuilt here).
        /// </summary>
        public void AddBoidsFromMercenary(int amount, Vector3[] origins, bool playFx, bool playSound)
        {
            BoidCount += amount;
            UpdateSwarmColliderSize();
        }

        /// <summary>
        /// The swarm dies: listeners hear of it while it is still in its group, a death marker in
        /// the group's colour is left where it stood, and the swarm is switched off.
        /// </summary>
        public void Deactivate()
        {
            if (OnSwarmDestroyed != null)
            {
                OnSwarmDestroyed(swarmId, transform.position);
            }
            FX.FXPool.Instance.GetPooledObject(FX.FXPool.PoolType.DeathCycleFx).GetComponent<DeathCycleFx>().Init(this);
            gameObject.SetActive(false);
        }

        private void UpdateSwarmColliderSize()
        {
            GetComponentInChildren<SwarmCenter>().UpdateSwarmColliderSize(this);
        }
    }
}
