/*
 * Runs a capture point that swarms claim by standing in its trigger area. Entering and leaving
 * swarms are tracked in CurrentSwarms. The master client picks the owning group and moves the
 * point from Open through Conquering to CoolDown and back. Every transition stamps LastTime in
 * whole server seconds and broadcasts state, time and owner by RPC. FixedUpdate runs on every
 * client and compares the Photon server clock with LastTime to show progress, finish the capture
 * after TimeToConquer and end the cooldown after TimeCoolDown. A finished capture raises the
 * static OnObjectSuccessfulConquered event and calls the virtual UseObjectEffect, which subclasses
 * override to grant their reward before the base starts the cooldown.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using Photon;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;

namespace TinyArmies.ConquerObject
{
    public class ConquerObject : Photon.MonoBehaviour
    {
        /// <summary>
        /// Kind of object, passed with both static events so listeners can tell captures apart; the
        /// golden goat checks refuse MercenaryCamp, RuneStone and PowerUp.
        /// </summary>
        public enum Type
        {
            Unknown,
            MercenaryCamp,
            RuneStone,
            Treasure,
            PowerUp,
            TreasureSkill
        };

        public delegate void OnConquerAreaEnteredHandler(int conquererId, ConquerObject.Type objectType, Vector3 origin);

        /// <summary>
        /// Static, so one subscription hears entries into every instance; raised on each client,
        /// not only the master, whenever a qualifying swarm enters.
        /// </summary>
        private static OnConquerAreaEnteredHandler OnConquerAreaEnteredEvent;

        public static event OnConquerAreaEnteredHandler OnConquerAreaEntered
        {
            add { OnConquerAreaEnteredEvent += value; }
            remove { OnConquerAreaEnteredEvent -= value; }
        }


        /// <summary>
        /// photonID carries the view ID of the captured object's PhotonView, letting listeners find
        /// the specific instance.
        /// </summary>
        public delegate void OnObjectSuccessfulConqueredHandler(int conquererId, ConquerObject.Type objectType, Vector3 origin, int photonID);
        private static OnObjectSuccessfulConqueredHandler OnObjectSuccessfulConqueredEvent;

        public static event OnObjectSuccessfulConqueredHandler OnObjectSuccessfulConquered
        {
            add { OnObjectSuccessfulConqueredEvent += value; }
            remove { OnObjectSuccessfulConqueredEvent -= value; }
        }


        [SerializeField]
        private Animator animator;

        [SerializeField]
        protected Type ObjectType;

        [SerializeField]
        private UIConquerObject uiConquerObject = null;
        /// <summary>
        /// Seconds; subclasses may replace these defaults, as MercenaryCamp does from Balancing in
        /// Awake.
        /// </summary>
        protected float TimeCoolDown = 20.0f;
        protected float TimeToConquer = 10.0f;
        /// <summary>
        /// Server time in whole seconds at the last state change, set by SetLastTime on the master
        /// and copied to other clients by ReceiveStateUpdate; both timers count from it.
        /// </summary>
        protected int LastTime;

        /// <summary>
        /// Swarms currently inside the trigger, with no duplicates; golden goat swarms are never
        /// added to objects they may not capture.
        /// </summary>
        [SerializeField]
        protected List<SwarmController> CurrentSwarms = new List<SwarmController>();

        /// <summary>
        /// Group ID of the swarm group currently capturing or last holding the point; set to 0 when
        /// the area empties.
        /// </summary>
        protected int CurrentOwner;

        [SerializeField]
        private ConquerState conquerState = ConquerState.Open;

        [SerializeField]
        protected GameObject openFx;
        [SerializeField]
        protected GameObject conqueringFx;

        /// <summary>
        /// Pending SetAnimatorTrigger coroutine, kept so a newer trigger can stop an older one
        /// still waiting for the animator.
        /// </summary>
        private  IEnumerator setTriggerTask;

        public ConquerState ConquerState
        {
            get { return conquerState; }
            // Assigning the same state again does nothing, so the UI is only refreshed on an
            // actual change.
            protected set
            {
                if (value != conquerState)
                {
                    conquerState = value;
                    SetGraphicsByState(conquerState);
                }
            }
        }

        /// <summary>
        /// Set by OnBecameVisible and OnBecameInvisible; gates progress and timer UI updates.
        /// </summary>
        private bool isVisible = false;


        /// <summary>
        /// The animator stays disabled until OnBecameVisible turns it on.
        /// </summary>
        void OnEnable()
        {
            if (animator != null)
            {
                animator.enabled = false;
            }
            SwarmController.OnSwarmDestroyed += HandleOnSwarmDestroyed;
        }

        void OnDisable()
        {
            SwarmController.OnSwarmDestroyed -= HandleOnSwarmDestroyed;
        }

        /// <summary>
        /// Drops a destroyed swarm from the area; if it belonged to the owning group,
        /// RemoveCurrentOwnerSwarm also lets the master pick a new owner or reset progress.
        /// </summary>
        void HandleOnSwarmDestroyed(int swarmId, Vector3 origin)
        {
            if (SwarmsController.Instance == null)
            {
                return;
            }

            SwarmController swarmController = SwarmsController.Instance.GetSwarmControllerOfSwarmId(swarmId);

            if (swarmController == null || CurrentSwarms.Contains(swarmController) == false)
            {
                return;
            }

            if (swarmController.GetGroupId() == CurrentOwner)
            {
                RemoveCurrentOwnerSwarm(swarmController);
            }

            CurrentSwarms.Remove(swarmController);
        }

        void SetGraphicsByState(ConquerState state)
        {
            uiConquerObject.SetGraphicsByState(state);
        }

        void OnTriggerEnter(Collider other)
        {
            // Only colliders on the WholeSwarm layer count; any other layer is ignored.
            if (other.gameObject.layer != LayerMask.NameToLayer("WholeSwarm"))
            {
                return;
            }

            WholeSwarmCollider wholeSwarmCollider = other.gameObject.GetComponent<WholeSwarmCollider>();

            if (wholeSwarmCollider == null)
            {
                return;
            }


            // Returning here also keeps the swarm out of CurrentSwarms, so it never counts as the
            // biggest swarm.
            if (wholeSwarmCollider.CurrentSwarmController.IsGoldenGoat)
            {
                if (ObjectType == Type.MercenaryCamp ||
                    ObjectType == Type.RuneStone ||
                    ObjectType == Type.PowerUp)
                {
                    // golden goat isn't allowed to capture mercenaryCamps rune stones or power-ups 
                    return;
                }
            }

            if (CurrentSwarms.Contains(wholeSwarmCollider.CurrentSwarmController) == false)
            {
                CurrentSwarms.Add(wholeSwarmCollider.CurrentSwarmController);
            }

            // Raised on every client before the master check, so local listeners can react even
            // though only the master changes state.
            if (OnConquerAreaEnteredEvent != null)
            {
                OnConquerAreaEnteredEvent(wholeSwarmCollider.CurrentSwarmController.GetGroupId(),
                                          ObjectType, transform.position);
            }

            // Only the master client decides ownership; others learn the result through
            // ReceiveStateUpdate.
            if (PhotonNetwork.isMasterClient == false)
            {
                return;
            }

            switch (this.ConquerState)
            {
                // The first swarm into an open point becomes owner and the timer starts
                // immediately.
                case ConquerState.Open:
                    CurrentOwner = wholeSwarmCollider.CurrentSwarmController.GetGroupId();
                    StartConquer();
                    break;

                case ConquerState.Conquering:
                    // A rival group takes over only if CheckConquer finds its swarm has the most
                    // boids; same-group arrivals leave the timer running.
                    if (CurrentOwner != wholeSwarmCollider.CurrentSwarmController.GetGroupId())
                    {
                        CheckConquer();
                    }
                    break;

                // Entries during cooldown are only recorded; EndCoolDown later calls
                // CheckConquer(true) with them.
                case ConquerState.CoolDown:
                    break;
            }
        }

        void OnTriggerExit(Collider collider)
        {

            if (collider.gameObject.layer != LayerMask.NameToLayer("WholeSwarm"))
            {
                return;
            }

            WholeSwarmCollider wholeSwarmCollider = collider.gameObject.GetComponent<WholeSwarmCollider>();

            if (wholeSwarmCollider == null)
            {
                return;
            }

            // Any departing swarm is removed, whatever its group.
            RemoveCurrentOwnerSwarm(wholeSwarmCollider.CurrentSwarmController);
        }

        /// <summary>
        /// Removes a swarm and, on the master, re-evaluates ownership when the removed swarm
        /// belonged to the owner. If the largest remaining swarm is of another group, or none
        /// remain, progress is reset to Open. CheckConquer then either hands the point to that
        /// group, restarting the timer, or clears the owner to 0. If another owner swarm is still
        /// the largest, the capture continues untouched.
        /// </summary>
        private void RemoveCurrentOwnerSwarm(SwarmController swarmController)
        {
            if (swarmController == null)
            {
                return;
            }
            CurrentSwarms.Remove(swarmController);

            if (PhotonNetwork.isMasterClient == false || swarmController.GetGroupId() != CurrentOwner)
            {
                return;
            }

            // Get biggest swarm in conquer area
            SwarmController biggestSwarm = GetBiggestSwarmInCaptureArea();

            if (biggestSwarm == null || biggestSwarm.GetGroupId() != CurrentOwner)
            {
                ResetConquer();
            }

            CheckConquer();
        }

        /// <summary>
        /// In CoolDown only the progress bar is cleared; the cooldown keeps running.
        /// </summary>
        void ResetConquer()
        {
            if (this.ConquerState != ConquerState.CoolDown)
            {
                this.ConquerState = ConquerState.Open;
                SetLastTime();
                SetFxConquering(false);
            }

            SetConquerProgress(0.0f);
        }

        /// <summary>
        /// Compares by BoidCount; on a tie the earlier entry wins because only a strictly larger
        /// count replaces it. Example: counts [12, 20, 20] return the second swarm.
        /// </summary>
        private SwarmController GetBiggestSwarmInCaptureArea()
        {
            if (CurrentSwarms.Count == 0)
            {
                return null;
            }

            SwarmController biggestSwarm = CurrentSwarms[0];
            for (int i = 1; i < CurrentSwarms.Count; i++)
            {
                if (CurrentSwarms[i].BoidCount > biggestSwarm.BoidCount)
                {
                    biggestSwarm = CurrentSwarms[i];
                }
            }

            return biggestSwarm;
        }

        /// <summary>
        /// Re-evaluates who should be capturing. Outside Conquering it first resets visuals to the
        /// active look. The group of the swarm with the most boids takes over and restarts the
        /// timer when it differs from CurrentOwner. With reconquer set, the timer also restarts for
        /// the current owner if any of its swarms is still inside. With no swarms left, the owner
        /// becomes 0.
        /// </summary>
        void CheckConquer(bool reconquer = false)
        {
            if (this.ConquerState == ConquerState.CoolDown)
            {
                return;
            }

            if (this.ConquerState != ConquerState.Conquering)
            {
                ActivateFxAndSetAnimatorTrigger(null, "StartActive");
                DisableFx(conqueringFx);
            }

            if (CurrentSwarms.Count > 0)
            {
                SwarmController biggestSwarm = GetBiggestSwarmInCaptureArea();

                if (CurrentOwner != biggestSwarm.GetGroupId())
                {
                    CurrentOwner = biggestSwarm.GetGroupId();
                    StartConquer();
                    return;
                }

                if (reconquer)
                {
                    for (int i = 0; i < CurrentSwarms.Count; i++)
                    {
                        if (CurrentSwarms[i].GetGroupId() == CurrentOwner)
                        {
                            StartConquer();
                            break;
                        }
                    }
                }
            }
            else {
                CurrentOwner = 0;
            }
        }

        /// <summary>
        /// The state is changed before SetLastTime so the broadcast RPC carries Conquering together
        /// with the new start time.
        /// </summary>
        void StartConquer()
        {
            SetConquerProgress(0.0f);
            this.ConquerState = ConquerState.Conquering;
            SetLastTime();
            SetFxConquering(true);
        }

        /// <summary>
        /// Runs on each client whose timer expires in FixedUpdate. A golden goat owner is refused
        /// these three types: only progress is cleared, and no event or effect fires.
        /// </summary>
        protected virtual void FinishConquer()
        {
            SwarmGroupController swarmGroup = SwarmsController.Instance.GetSwarmGroupByID(CurrentOwner);
            if (swarmGroup != null && swarmGroup.IsGoldenGoat)
            {
                if (ObjectType == Type.MercenaryCamp ||
                    ObjectType == Type.RuneStone ||
                    ObjectType == Type.PowerUp)
                {
                    // golden goat isn't allowed to capture mercenaryCamps rune stones or power-ups 
                    SetConquerProgress(0.0f);
                    return;
                }
            }

            if (OnObjectSuccessfulConqueredEvent != null)
            {
                OnObjectSuccessfulConqueredEvent(CurrentOwner, ObjectType,
                                                 transform.position, photonView.viewID);
            }
            // The base UseObjectEffect moves the point into CoolDown; MercenaryCamp's override
            // grants its reward and then calls it.
            UseObjectEffect();
            SetFxConquered();
        }

        protected virtual void UseObjectEffect()
        {
            SetConquerProgress(0.0f);
            StartCoolDown();
        }

        /// <summary>
        /// Integer division truncates to whole seconds: a ServerTimestamp of 123456 ms stores 123.
        /// Every state change goes through here, so each one is broadcast.
        /// </summary>
        void SetLastTime()
        {
            LastTime = PhotonNetwork.ServerTimestamp / 1000;
            SendStateUpdate();
        }

        /// <summary>
        /// Skipped while off screen.
        /// </summary>
        void SetConquerProgress(float progress)
        {
            if (isVisible == false)
            {
                return;
            }

            uiConquerObject.SetConquerProgress(progress);
        }

        void FixedUpdate()
        {
            if (CurrentSwarms == null)
            {
                return;
            }

            switch (this.ConquerState)
            {
                case ConquerState.Open:
                    break;

                case ConquerState.Conquering:
                    // Example: LastTime 123, TimeToConquer 10 and server time 130.5 s give
                    // progress 0.75; from 133 s FinishConquer runs.
                    float curTimeConquering = PhotonNetwork.ServerTimestamp / 1000.0f;

                    if (curTimeConquering >= LastTime + TimeToConquer)
                    {
                        FinishConquer();
                    }
                    else
                    {
                        SetConquerProgress((curTimeConquering - LastTime) / TimeToConquer);
                    }

                    break;

                case ConquerState.CoolDown:
                    // Example: LastTime 100, TimeCoolDown 20 and server time 112.5 s show 7.5 s
                    // left; from 120 s EndCoolDown reopens the point.
                    float curTimeCoolDown = PhotonNetwork.ServerTimestamp / 1000.0f;

                    if (curTimeCoolDown >= LastTime + TimeCoolDown)
                    {
                        EndCoolDown();
                    }
                    else if (isVisible)
                    {
                        uiConquerObject.SetTime(LastTime + TimeCoolDown - curTimeCoolDown);
                    }

                    break;
            }
        }

        /// <summary>
        /// Returns 0 outside CoolDown, otherwise the seconds remaining from LastTime, using the
        /// same clock as FixedUpdate.
        /// </summary>
        public float GetTimeLeftInCooldown()
        {
            if (ConquerState != ConquerState.CoolDown)
            {
                return 0.0f;
            }

            return LastTime + TimeCoolDown - PhotonNetwork.ServerTimestamp / 1000.0f;
        }

        /// <summary>
        /// Returns the highest GetSwarmStrength among all non-null swarms in the area, whatever
        /// their group; 0 when the list is empty.
        /// </summary>
        public float GetBiggestSwarmStrengthOfOwners()
        {
            if (CurrentSwarms.Count == 0)
            {
                return 0.0f;
            }

            int max = 0;

            for (int i = 0; i < CurrentSwarms.Count; i++)
            {
                if (CurrentSwarms[i] == null)
                {
                    continue;
                }

                int strength = CurrentSwarms[i].GetSwarmStrength();
                if (strength > max)
                {
                    max = strength;
                }
            }

            return max;
        }

        /// <summary>
        /// Unlike GetBiggestSwarmInCaptureArea this ranks by GetSwarmStrength, skips null entries
        /// and returns null when no swarm has strength above 0.
        /// </summary>
        public SwarmController GetBiggestSwarmInZone()
        {
            if (CurrentSwarms.Count == 0)
            {
                return null;
            }

            int maxSwarmStrength = 0;
            SwarmController maxSwarm = null;

            for (int i = 0; i < CurrentSwarms.Count; i++)
            {
                if (CurrentSwarms[i] == null)
                {
                    continue;
                }

                int strength = CurrentSwarms[i].GetSwarmStrength();
                if (strength > maxSwarmStrength)
                {
                    maxSwarmStrength = strength;
                    maxSwarm = CurrentSwarms[i];
                }
            }

            return maxSwarm;
        }

        /// <summary>
        /// The state is set first, then SetLastTime, so the broadcast carries CoolDown and its
        /// start time.
        /// </summary>
        protected virtual void StartCoolDown()
        {
            this.ConquerState = ConquerState.CoolDown;

            SetLastTime();
            DisableFx(conqueringFx);
            SetConquerProgress(0.0f);
        }

        /// <summary>
        /// Reopens the point and rechecks with reconquer, so swarms still inside start a new
        /// capture without re-entering the trigger.
        /// </summary>
        protected virtual void EndCoolDown()
        {
            this.ConquerState = ConquerState.Open;
            SetLastTime();
            SetConquerProgress(0.0f);
            SetFxCooldownOver();
            CheckConquer(true);
        }

        // Effects
        void SetFxConquering(bool isConquering)
        {

            // Leaving Conquering shows the active animation and hides the conquering effect;
            // entering it shows the conquering effect.
            DisableFx(openFx);
            if (isConquering)
            {
                ActivateFxAndSetAnimatorTrigger(conqueringFx, "StartConquering");
            }
            else
            {
                ActivateFxAndSetAnimatorTrigger(null, "StartActive");
                DisableFx(conqueringFx);
            }
        }

        /// <summary>
        /// Shows openFx with the conquered animation; it stays active until a capture restarts, the
        /// cooldown ends or the object goes off screen.
        /// </summary>
        void SetFxConquered()
        {
            DisableFx(conqueringFx);
            ActivateFxAndSetAnimatorTrigger(openFx, "StartConquered");
            if (openFx != null)
            {
                openFx.SetActive(true);
            }

        }

        void SetFxCooldownOver()
        {
            DisableFx(conqueringFx);
            DisableFx(openFx);
            ActivateFxAndSetAnimatorTrigger(null, "StartActive");
        }

        /// <summary>
        /// Any trigger still waiting from an earlier call is stopped, so only the newest trigger
        /// reaches the animator.
        /// </summary>
        void ActivateFxAndSetAnimatorTrigger(GameObject fx, string trigger)
        {
            if (fx != null)
            {
                fx.SetActive(true);
            }

            if (animator != null)
            {
                if (setTriggerTask != null)
                {
                    StopCoroutine(setTriggerTask);
                }
                setTriggerTask = SetAnimatorTrigger(trigger);
                StartCoroutine(setTriggerTask);
            }
        }

        /// <summary>
        /// Waits one frame at a time until the animator is initialized, since it is disabled while
        /// off screen. StartActive is reset first so a queued StartActive cannot fire after the new
        /// trigger.
        /// </summary>
        IEnumerator SetAnimatorTrigger(string trigger)
        {
            while (animator.isInitialized == false)
            {
                yield return null;
            }

            animator.ResetTrigger("StartActive");
            animator.SetTrigger(trigger);
        }

        void DisableFx(GameObject fx)
        {
            if (fx != null)
            {
                fx.SetActive(false);
            }
        }

        // send state updates

        protected void OnPhotonPlayerConnected(PhotonPlayer player)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return;
            }

            // Sends the current state to everyone, so a player joining mid-capture gets the timer
            // start and owner.
            SendStateUpdate();
        }

        protected virtual void SendStateUpdate()
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return;
            }

            // Sent to All, including the master itself, whose ReceiveStateUpdate reassigns the
            // same values.
            PhotonNetwork.RPC(photonView, "ReceiveStateUpdate", PhotonTargets.All, false,
                              (byte)ConquerState, LastTime, CurrentOwner);
        }

        [PunRPC]
        protected virtual void ReceiveStateUpdate(byte state, int time, int owner)
        {
            // Goes through the property setter so the UI follows the new state.
            this.ConquerState = (ConquerState)state;
            LastTime = time;
            CurrentOwner = owner;
        }

        /// <summary>
        /// Unity calls this when a renderer on this object enters a camera's view; the conquering
        /// animation and effect are restored if a capture is in progress.
        /// </summary>
        void OnBecameVisible()
        {
            isVisible = true;

            if (animator != null)
            {
                animator.enabled = isVisible;

                switch (conquerState)
                {
                    case ConquerState.Conquering:
                        ActivateFxAndSetAnimatorTrigger(conqueringFx, "StartConquering");
                        break;
                    default:
                        DisableFx(conqueringFx);
                        break;
                }
            }
        }

        /// <summary>
        /// Pending triggers are cleared only once the animator is initialized; then it is disabled
        /// and both effects are hidden until visible again.
        /// </summary>
        void OnBecameInvisible()
        {
            isVisible = false;

            if (animator != null)
            {
                if (animator.isInitialized)
                {
                    animator.ResetTrigger("StartActive");
                    animator.ResetTrigger("StartConquering");
                    animator.ResetTrigger("StartConquered");
                }
                animator.enabled = isVisible;
            }

            DisableFx(openFx);
            DisableFx(conqueringFx);
        }

        public int GetCurrentOwnerId()
        {
            return CurrentOwner;
        }

        public int GetNumberOfSwarmsInZone()
        {
            return CurrentSwarms.Count;
        }
    }
}
