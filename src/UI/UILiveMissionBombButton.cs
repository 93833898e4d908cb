/*
 * Drives the bomb power-up button in live missions. A click or the Q key sends a bomb use and
 * starts a cooldown. The button is disabled and tinted cyan, while a fill image drains and a text
 * counts down, both as linear DOTweens over the cooldown time. On completion Reset restores the
 * idle look, and Reset can also be called from outside to end a running cooldown early.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TinyArmies.ConquerObject;
using TinyArmies.SwarmLogic;

namespace TinyArmies.UI
{
    public class UILiveMissionBombButton : MonoBehaviour
    {
        [SerializeField]
        private Button button = null;

        [SerializeField]
        protected Image bgImage = null;

        [SerializeField]
        protected Image frameImage = null;

        [SerializeField]
        private Image normalImage = null;

        [SerializeField]
        private Image bwImage = null;

        [SerializeField]
        private Image fillImage = null;

        [SerializeField]
        protected TMPro.TextMeshProUGUI coolDownTimerText = null;

        private Tweener fillImageTweener;
        private Tweener coolDownTimerTweener;
        /// <summary>
        /// Overwritten in Awake with the balancing cooldown.
        /// </summary>
        private float coolDownDuration = 10.0f;

        public void ActionOnLiveMissionBombClicked()
        {
            // No bomb is sent and no cooldown starts while the input freeze cooldown is active.
            if (InputController.Instance.ActionFreezeCoolDownIsActive)
            {
                return;
            }

            SwarmGroupController.Instance.SendUsePowerUp(PowerUp.PowerUpType.Bomb);
            this.StartCoolDown();
        }

        public void Reset()
        {
            // Kills both tweens so a Reset during a cooldown stops the countdown, the fill and the
            // pending completion callback.
            if (fillImageTweener != null)
            {
                fillImageTweener.Kill();
            }

            if (coolDownTimerTweener != null)
            {
                coolDownTimerTweener.Kill();
            }

            coolDownTimerText.enabled = false;

            button.enabled = true;
            normalImage.DOColor(Color.white, 0.25f);
            bgImage.DOColor(Color.white, 0.25f);
            frameImage.DOColor(Color.white, 0.25f);
            fillImage.gameObject.SetActive(false);
        }

        private void Awake()
        {
            this.coolDownDuration = Balancing.Instance.LiveMissionMineMarathonCoolDown;
        }

        private void OnEnable()
        {
            coolDownTimerText.enabled = false;
        }

        private void Update()
        {
            // The disabled button component doubles as the cooldown flag, so the shortcut does
            // nothing until Reset re-enables it.
            if (Input.GetKeyDown(KeyCode.Q) && button.enabled)
            {
                this.ActionOnLiveMissionBombClicked();
            }
        }

        private void StartCoolDown()
        {
            button.enabled = false;
            normalImage.DOColor(Color.cyan, 0.25f);
            bgImage.DOColor(Color.cyan, 0.25f);
            frameImage.DOColor(Color.cyan, 0.25f);
            fillImage.gameObject.SetActive(true);
            fillImage.fillAmount = 0;

            coolDownTimerText.enabled = true;
            // Counts from the full duration down to 0 at constant speed; the fill tween goes 0 to
            // 1 and SetFillAmount inverts it, so the image starts full and empties.
            coolDownTimerTweener = DOTween.To(AnimateCoolDownTimer, coolDownDuration, 0f, coolDownDuration).SetEase(Ease.Linear);
            fillImageTweener = DOTween.To(SetFillAmount, 0f, 1f, coolDownDuration).SetEase(Ease.Linear)
                .OnComplete(Reset);
        }

        private void SetFillAmount(float value)
        {
            fillImage.fillAmount = 1f - value;
        }

        private void AnimateCoolDownTimer(float value)
        {
            // Below one second one decimal is shown, e.g. 0.43 as "0.4"; from one second up, N0
            // rounds to a whole number, e.g. 3.6 as "4".
            if (value < 1f)
            {
                coolDownTimerText.text = value.ToString("F1");
            }
            else
            {
                coolDownTimerText.text = value.ToString("N0");
            }
        }
    }
}
