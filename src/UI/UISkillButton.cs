/*
 * A button for one active skill type that shows whether that skill is usable, cooling down or not
 * usable, and fires it when its assigned key is pressed. OnEnable subscribes to static events from
 * the skill, swarm, goat and UI controllers and reads the live skill from SwarmGroupController to
 * set sprites, health bar and starting state; OnDisable removes the same handlers. State changes
 * arrive through HandleOnSkillStateChanged, which stores the cooldown and routes to EnableButton,
 * StartCoolDown or DisableButton. Each of those three kills the fill tween, tints the images and
 * sets CurrentActiveSkillState. A cooldown drains the fill overlay with a linear tween whose
 * completion calls EnableButton, and Show plays a scale-and-shake intro coroutine.
 */
using System.Collections;
using DG.Tweening;
using TinyArmies.FX;
using TinyArmies.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TinyArmies.ActiveSkills;
using TinyArmies.SwarmLogic;

namespace TinyArmies.UI
{
    public class UISkillButton : MonoBehaviour 
	{
		public delegate void OnSkillButtonEnabledHandler(ActiveSkillType skillButtonType);

		/// <summary>
		/// Raised from EnableButton with this button's skill type; being static, one subscription
		/// hears every button instance.
		/// </summary>
		public static event OnSkillButtonEnabledHandler OnSkillButtonEnabled;

        [SerializeField]
        protected Button button;

        [SerializeField]
        protected Image bgImage;

        [SerializeField]
        protected Image frameImage;

        [SerializeField]
        protected Image normalImage;

        [SerializeField]
        protected Image fillImage;

        [SerializeField] 
		protected Image skillHealthBarImage;

		[SerializeField] 
		protected Image skillHealthBarBackgroundImage;

        [SerializeField]
        protected TextMeshProUGUI coolDownTimerText;

        protected GameObject buttonPressFxObject;

        /// <summary>
        /// Base cooldown in seconds, stored by HandleOnSkillStateChanged; StartCoolDown multiplies
        /// it by the swarm upgrade factor before use.
        /// </summary>
        protected float CoolDown;

        /// <summary>
        /// Defaults to KeyCode.None, so Update ignores the keyboard until SetKeyCode assigns a key.
        /// </summary>
        protected KeyCode KeyCode;

        [SerializeField]
        protected ActiveSkillType SkillButtonType;

        protected ActiveSkillState CurrentActiveSkillState;

        /// <summary>
        /// Last health progress shown, starting full at 1; a new value above it counts as a gain
        /// and is animated.
        /// </summary>
        private float skillHealth = 1;
        private Tweener fillImageTweener;
        private Tweener coolDownTimerTweener;
        private Tweener buttonTransformTweener;
        /// <summary>
        /// Handle to the running intro coroutine, kept so Show can stop it before starting a new
        /// one.
        /// </summary>
        private IEnumerator animateInTask;

        private bool animateColorToActive;

		public ActiveSkillType GetActiveSkillType()
		{
			return SkillButtonType;
		}

        public void Show()
        {
            // Re-running EnableButton here refreshes tint and opacity and raises
            // OnSkillButtonEnabled again; other states keep their current look.
            if (CurrentActiveSkillState == ActiveSkillState.CanUse)
            {
                EnableButton();
            }

            if (animateInTask != null)
                StopCoroutine(animateInTask);
            animateInTask = AnimateIn();
            StartCoroutine(animateInTask);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetKeyCode(KeyCode key)
        {
            KeyCode = key;
        }

        public virtual void UseButton()
        {
            StartCoolDown();
        }

	    /// <summary>
	    /// Picks background and frame sprites from the star count of the current hero's active
	    /// skill card when its type matches this button; with no hero the serialized sprites stay.
	    /// OnEnable may overwrite them from the live skill.
	    /// </summary>
	    protected virtual void Awake()
	    {
		    var hero = Player.Instance.CurrentNation.GetCurrentHero();
			if (hero == null)
				return;

			var skillCardData = SkillCardController.Instance.GetHeroSkillDataById(hero.GetActiveHeroSkillDataId());
		    if (skillCardData.SkillType == SkillButtonType)
		    {
			    bgImage.sprite = SpritePool.Instance.GetSkillCardSlotInGameBackgroundSprites(skillCardData.Stars);
			    frameImage.sprite = SpritePool.Instance.GetSkillCardSlotInGameFrameSprites(skillCardData.Stars);
		    }
		}

        protected virtual void OnEnable()
        {
            if (coolDownTimerText != null)
                coolDownTimerText.enabled = false;

            // Unity stops coroutines when the object is deactivated, so an intro cut short could
            // leave a partial scale; this restores it.
            button.transform.localScale = Vector3.one;

            SkillCardController.OnSkillCardHealthChanged += HandleOnSkillCardHealthChanged;

            UISkillButtonController.OnResetSkillButton += HandleOnResetSkillButton;

            ActiveSkill.OnSkillStateChanged += HandleOnSkillStateChanged;

            TerrorGoat.OnTerrorGoatStateChanged += HandleOnTerrorGoatStateChanged;

            MainUIController.OnPotionWheelVisibilityChanged += HandleOnPotionWheelVisibilityChanged;

            // Lookup order is this button's own skill, then the hero skill's state only, then a
            // default of CanUse. The hero fallback sets no sprites or health bar.
            ActiveSkill myActiveSkill = null;
            if (SwarmGroupController.Instance != null)
            {
                myActiveSkill = SwarmGroupController.Instance.GetActiveSkill(SkillButtonType);
            }

            if (myActiveSkill != null)
            {
                var activeSkillData = myActiveSkill.GetActiveSkillData();

                bgImage.sprite = SpritePool.Instance.GetSkillCardSlotInGameBackgroundSprites(activeSkillData.Stars);
                frameImage.sprite = SpritePool.Instance.GetSkillCardSlotInGameFrameSprites(activeSkillData.Stars);

                // Syncs the health bar with the current data at once instead of waiting for the
                // next health event.
                HandleOnSkillCardHealthChanged(activeSkillData);

                CurrentActiveSkillState = myActiveSkill.GetActiveSkillState();
                // Only NotUsable is applied visually here; a stored CoolDown state shows no
                // draining overlay until a state event arrives.
                if (CurrentActiveSkillState == ActiveSkillState.NotUsable)
                    DisableButton();
            }
            else
            {
                ActiveSkill activeHeroSkill = null;
                if (SwarmGroupController.Instance != null)
                    activeHeroSkill = SwarmGroupController.Instance.GetActiveHeroSkill();

                if (activeHeroSkill != null)
                {
                    CurrentActiveSkillState = activeHeroSkill.GetActiveSkillState();
                    if (CurrentActiveSkillState == ActiveSkillState.NotUsable)
                        DisableButton();
                }
                else
                {
                    CurrentActiveSkillState = ActiveSkillState.CanUse;
                }
            }
        }

        protected virtual void OnDisable()
        {
            SkillCardController.OnSkillCardHealthChanged -= HandleOnSkillCardHealthChanged;

            UISkillButtonController.OnResetSkillButton -= HandleOnResetSkillButton;

            ActiveSkill.OnSkillStateChanged -= HandleOnSkillStateChanged;

            TerrorGoat.OnTerrorGoatStateChanged -= HandleOnTerrorGoatStateChanged;

            MainUIController.OnPotionWheelVisibilityChanged -= HandleOnPotionWheelVisibilityChanged;
        }

        /// <summary>
        /// Ignores other skill types. Example: from 0.5 to 0.75 the sprite is looked up with 75,
        /// the bar tweens over 0.2 s and a pooled fx appears at its centre; a drop to 0.25 sets the
        /// fill at once with no fx.
        /// </summary>
        private void HandleOnSkillCardHealthChanged(ActiveSkillData activeSkillData)
        {
            if (skillHealthBarImage == null)
                return;

            if (SkillButtonType == activeSkillData.SkillType)
            {
                var targetValue = activeSkillData.GetCurrentHealthProgress();

                skillHealthBarImage.sprite = SpritePool.Instance.GetSkillCardHealthbarIngameSprite(Mathf.RoundToInt(targetValue*100));
                if (targetValue > skillHealth)
                {
                    skillHealthBarImage.DOFillAmount(targetValue, 0.2f);
                    var fx = FXPool.Instance.GetPooledObject(FXPool.PoolType.SkillHealthFx);
                    if (fx != null)
                    {
                        fx.transform.SetParent(skillHealthBarImage.transform);
                        fx.transform.localPosition = Vector3.zero;
                        fx.transform.localScale = Vector3.one;
                        fx.SetActive(true);
                    }
                }
                else
                {
                    skillHealthBarImage.fillAmount = targetValue;
                }
                skillHealth = targetValue;
            }

            // The background sprite depends only on star count, so it is refreshed on every
            // matching event.
            if (skillHealthBarBackgroundImage != null && SkillButtonType == activeSkillData.SkillType)
                skillHealthBarBackgroundImage.sprite = SpritePool.Instance.GetSkillCardHealthbarIngameBackgroundSprite(activeSkillData.Stars);

        }
        /// <summary>
        /// Half opacity while the wheel is open and full when it closes, over 0.25 s; EnableButton
        /// reads the same wheel state so a re-enabled button matches.
        /// </summary>
        private void HandleOnPotionWheelVisibilityChanged(bool visible)
        {
            normalImage.DOFade(visible ? .5f : 1f, .25f);
            bgImage.DOFade(visible ? .5f : 1f, .25f);
            frameImage.DOFade(visible ? .5f : 1f, .25f);

            animateColorToActive = false;
		}

		/// <summary>
		/// Keys are polled only in CanUse, so presses during a cooldown or while not usable do
		/// nothing.
		/// </summary>
		protected virtual void Update()
		{
			if (KeyCode == KeyCode.None)
				return;

            if (CurrentActiveSkillState == ActiveSkillState.CanUse)
			{
				if (Input.GetKeyDown(KeyCode))
				{
					UseButton();
				}
			}
		}

        protected virtual void StartCoolDown()
        {
            // Killing the earlier fill tween stops its OnComplete from enabling the button partway
            // through this new cooldown.
            KillFillImageTween();

            button.enabled = false;

            normalImage.DOColor(new Color(0, 1, 1, 1), 0.25f);
            bgImage.DOColor(new Color(0, 1, 1, 1), 0.25f);
            frameImage.DOColor(new Color(0, 1, 1, 1), 0.25f);

            fillImage.gameObject.SetActive(true);
            fillImage.fillAmount = 0;

            // Example: CoolDown 10 with an upgrade factor of 0.8 gives 8 s; SetFillAmount turns
            // the tween's 0 to 1 into a fill of 1 to 0, so the overlay drains over 8 s and then
            // EnableButton runs.
            float coolDown = CoolDown * SwarmGroupController.Instance.SwarmUpgrades.CoolDown;
            fillImageTweener = DOTween.To(SetFillAmount, 0, 1, coolDown)
                .SetEase(Ease.Linear)
                .OnComplete(EnableButton);

            if (coolDownTimerText != null)
            {
                coolDownTimerText.enabled = true;

                // A timer of an earlier cooldown that was cut short stops here.
                if (coolDownTimerTweener != null)
                    coolDownTimerTweener.Kill();
                // Counts down from the full cooldown to 0 over the same duration as the fill
                // tween, so both finish together.
                coolDownTimerTweener = DOTween.To(AnimateCoolDownTimer, coolDown, 0f, coolDown).SetEase(Ease.Linear)
                    .OnComplete(HideCoolDownTimer);
            }

            InputController.Instance.ResetIdleTime();

            // The state is set last, so Update stops accepting the key only from here on.
            CurrentActiveSkillState = ActiveSkillState.CoolDown;
        }

        /// <summary>
        /// Empty hook for subclasses that react to the goat's state.
        /// </summary>
        protected virtual void HandleOnTerrorGoatStateChanged(TerrorGoat terrorGoat, bool isActive)
        {
        }

        /// <summary>
        /// Reached from the fill tween's completion, a CanUse state event, a reset event and Show;
        /// the state becomes CanUse in every case.
        /// </summary>
        protected virtual void EnableButton()
        {
            if (coolDownTimerText != null)
                coolDownTimerText.enabled = false;

            KillFillImageTween();
            animateColorToActive = true;
            button.enabled = true;

            var opacity = GuiGame.Instance.IsPotionWheelOpen() ? 0.5f : 1f;
            
            normalImage.DOColor(new Color(1, 1, 1, opacity), 0.25f);
            bgImage.DOColor(new Color(1, 1, 1, opacity), 0.25f);
            frameImage.DOColor(new Color(1, 1, 1, opacity), 0.25f);

            fillImage.gameObject.SetActive(false);

            if(OnSkillButtonEnabled != null)
                OnSkillButtonEnabled(SkillButtonType);

            CurrentActiveSkillState = ActiveSkillState.CanUse;
        }

        /// <summary>
        /// Shows a full, non-draining overlay. No tween calls EnableButton afterwards, so only a
        /// state event or a reset brings the button back.
        /// </summary>
        protected virtual void DisableButton()
        {
            if (coolDownTimerText != null)
                coolDownTimerText.enabled = false;

            KillFillImageTween();

            button.enabled = false;

            normalImage.DOColor(new Color(0, 1, 1, 1), 0.25f);
            bgImage.DOColor(new Color(0, 1, 1, 1), 0.25f);
            frameImage.DOColor(new Color(0, 1, 1, 1), 0.25f);

            fillImage.gameObject.SetActive(true);
            fillImage.fillAmount = 1;

            CurrentActiveSkillState = ActiveSkillState.NotUsable;
        }

        /// <summary>
        /// The cooldown is stored before dispatch so StartCoolDown uses the value sent with this
        /// event.
        /// </summary>
        protected virtual void HandleOnSkillStateChanged(ActiveSkillType activeSkillType, ActiveSkillState activeSkillState, float activeSkillCoolDown)
        {
            if (SkillButtonType != activeSkillType)
                return;

            CoolDown = activeSkillCoolDown;

            switch (activeSkillState)
            {
                case ActiveSkillState.CanUse:
                    EnableButton();
                    break;

                case ActiveSkillState.CoolDown:
                    StartCoolDown();
                    break;

                case ActiveSkillState.NotUsable:
                    DisableButton();
                    break;
            }
        }

        private void HandleOnResetSkillButton()
        {
            EnableButton();
        }

		/// <summary>
		/// Below one second one decimal is shown, e.g. 0.7 shows "0.7"; otherwise N0 rounds to a
		/// whole number, so 3.6 shows "4". Separators follow the current culture.
		/// </summary>
		private void AnimateCoolDownTimer(float value)
        {
            if (value < 1f)
            {
                coolDownTimerText.text = value.ToString("F1");
            }
            else
            {
                coolDownTimerText.text = value.ToString("N0");
            }
        }

        private void HideCoolDownTimer()
        {
            coolDownTimerText.enabled = false;
        }

        /// <summary>
        /// Grows from 0.01 to 1.25 in 0.3 s, shakes z rotation by up to 10 degrees for 0.4 s, then
        /// settles to 1 in 0.1 s. Each wait matches its tween's length, and each step kills the
        /// previous tween first.
        /// </summary>
        private IEnumerator AnimateIn()
        {
            button.transform.localScale = Vector3.one*0.01f;
            KillScaleTween();
            buttonTransformTweener = button.transform.DOScale(Vector3.one * 1.25f, 0.3f).SetEase(Ease.OutSine);

            yield return new WaitForSeconds(0.3f);

            KillScaleTween();
            buttonTransformTweener = button.transform.DOShakeRotation(0.4f, new Vector3(0, 0, 10), 10, 90);

            yield return new WaitForSeconds(0.4f);

            KillScaleTween();
            buttonTransformTweener = button.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.InSine);

            yield return new WaitForSeconds(0.1f);

            KillScaleTween();
            button.transform.localScale = Vector3.one;
        }

        private void KillScaleTween()
        {
            if (buttonTransformTweener != null)
                buttonTransformTweener.Kill();
        }

        private void KillFillImageTween()
        {
            if (fillImageTweener != null)
                fillImageTweener.Kill();
        }

        private void DeactivateButtonPressFxObject()
        {
            buttonPressFxObject.SetActive(false);
        }

        /// <summary>
        /// Inverts the tween value so the overlay shrinks as the cooldown runs out.
        /// </summary>
        private void SetFillAmount(float value)
        {
            fillImage.fillAmount = 1 - value;
        }
    }
}
