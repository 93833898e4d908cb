/*
 * Shows the last seconds of a live mission timer. While enabled it listens to the mission's tick
 * event, and each tick clears and shrinks the text. When under ten seconds remain, it writes the
 * seconds with a leading zero and scales the text up over 0.9 seconds, giving a pop on each tick.
 */
using System;
using TinyArmies.LiveMission;
using UnityEngine;
using DG.Tweening;

namespace TinyArmies.UI
{
    public class UILiveMissionTimerWidget : MonoBehaviour
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI timerTextMeshPro;

        private void OnEnable()
        {
            LiveMissionController.OnLiveMissionTimerTicked += HandleOnLiveMissionTimerTicked;
            this.Reset();
        }

        private void OnDisable()
        {
            LiveMissionController.OnLiveMissionTimerTicked -= HandleOnLiveMissionTimerTicked;
        }

        private void HandleOnLiveMissionTimerTicked(TimeSpan timerSpan, bool cooldown)
        {
            this.Reset();

            if (timerSpan.TotalSeconds < 10)
            {
                this.timerTextMeshPro.transform.localScale = Vector3.zero;
                // Whole seconds are truncated, e.g. 7.8 seconds shows "07".
                this.timerTextMeshPro.text = "0" + (int)timerSpan.TotalSeconds;
                this.timerTextMeshPro.transform.DOScale(Vector3.one, 0.9f);
            }
        }

        private void Reset()
        {
            this.timerTextMeshPro.transform.localScale = Vector3.zero;
            this.timerTextMeshPro.text = string.Empty;
        }
    }
}
