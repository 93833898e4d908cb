/*
 * Samples frame rate and ping once every Frequency seconds, but only while TimeController reports
 * the game clock running. Each start or stop of that clock resets the miss count and restarts or
 * ends sampling. Misses must come in a row to count toward the event.
 */
using System.Collections;
using UnityEngine;

namespace TinyArmies
{
    /// <summary>
    /// Monitors the Ping and FPS of the Client and raises an event if the targets are violated too often.
    /// </summary>
    public class PerformanceMonitorController : MonoBehaviour
    {
        public delegate void OnPerformanceViolationHandler();
        /// <summary>
        /// Will be raised, when one of the target levels are not matched for a while.
        /// </summary>
        public static event OnPerformanceViolationHandler OnPerformanceViolation;

        /// <summary>
        /// Read once when sampling starts, so a change takes effect only after the next restart.
        /// </summary>
        public float Frequency = 1f;
        public int TargetMinFramesPerSec = 30;
        public int TargetMaxPing = 250;
        public int MaxViolations = 10;

        public int FramesPerSec;
        public int CurrentPing;

        /// <summary>
        /// Counts consecutive misses; any sample meeting both targets resets it to zero.
        /// </summary>
        int violations;

        private void OnEnable()
        {
            TimeController.OnTimeIsRunning += HandleOnTimeIsRunning;
        }

        private void OnDisable()
        {
            TimeController.OnTimeIsRunning -= HandleOnTimeIsRunning;
            StopAllCoroutines();
        }

        private void HandleOnTimeIsRunning(bool isRunning)
        {
            violations = 0;
            StopAllCoroutines();
            if (isRunning) StartCoroutine(TrackPerformance());
        }

        private IEnumerator TrackPerformance()
        {
            WaitForSeconds delay = new WaitForSeconds(Frequency);
            while (true)
            {
                // FPS is frames divided by real elapsed time, so the time scale does not distort
                // it; for example, 45 frames over 1.5 s gives 30.
                int lastFrameCount = Time.frameCount;
                float lastTime = Time.realtimeSinceStartup;

                yield return delay;

                float timeSpan = Time.realtimeSinceStartup - lastTime;
                int frameCount = Time.frameCount - lastFrameCount;

                CurrentPing = PhotonNetwork.GetPing();
                FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);

                if (FramesPerSec < TargetMinFramesPerSec || CurrentPing > TargetMaxPing)
                {
                    violations++;
                    // After MaxViolations misses in a row, the event fires once, the count resets
                    // and both targets relax: with the defaults, 30 FPS and 250 ms become 25 and
                    // 300. The relaxed targets stay for the component's lifetime.
                    if (violations >= MaxViolations)
                    {
                        if (OnPerformanceViolation != null)
                        {
                            OnPerformanceViolation();
                        }

                        violations = 0;

                        TargetMinFramesPerSec -= 5;
                        TargetMaxPing += 50;
                    }
                }
                else
                {
                    violations = 0;
                }
            }
        }
    }
}
