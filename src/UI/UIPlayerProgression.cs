/*
 * Shows the player's level, the next level, an XP count and a fill bar, read from Level each time
 * the object is enabled. The level is cached in currentLevel on enable, so the labels don't follow
 * level changes while the object stays enabled. The level texts, XP text and fill bar are each
 * null-checked, so a layout may leave any of them unset.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace TinyArmies.UI
{
    public class UIPlayerProgression : MonoBehaviour
    {
        #region DELEGATES
        public delegate void OnLevelUpAnimationHandler();
        public static event OnLevelUpAnimationHandler OnLevelUpAnimationFinished;
        #endregion

        #region INSPECTOR FIELD
        [SerializeField]
        private Text textXpProgress;
        [SerializeField]
        private Text currentPlayerLevelText;
        [SerializeField]
        private Text nextPlayerLevelText;
        [SerializeField]
        private Image levelFillBarImage;
        [SerializeField]
        private Transform fillBarMovingObjectTransform;
        [SerializeField]
        private UIPotionSkillCard potionSkillCard;
        [SerializeField]
        private UISelectedSkillCard selectedSkillCard;
        [SerializeField]
        private UICurrencySkillCard currencySkillCard;
        [SerializeField]
        private UIPrestigeLevel uiPrestigeLevel;
        #endregion

        private Tweener fillBarTweener;
        private int currentLevel;
        private int prestigeLevel;

        #region UNITY
        void OnEnable()
        {
            // The level and prestige are captured before anything is drawn.
            currentLevel = Level.PlayerLevel;
            prestigeLevel = Level.PrestigeLevel;

            InitScreen();
        }
        #endregion

        private void AnimateXpCounter(float value)
        {
            // The cast truncates toward zero, so 149.8 shows "149", and only the number is shown,
            // without the required XP.
            textXpProgress.text = ((int)value).ToString();
        }

        private void InitScreen()
        {
            if (currentPlayerLevelText != null)
            {
                currentPlayerLevelText.text = "LV " + currentLevel;
            }
            if (nextPlayerLevelText != null)
            {
                // E.g. level 4 shows "LV 4" and "LV 5".
                nextPlayerLevelText.text = "LV " + (currentLevel + 1);
            }

            SetLevelXpProgression();
        }

        private void SetLevelXpProgression()
        {
            if (textXpProgress != null)
            {
                // E.g. 120 of 300 shows "120/300 XP".
                textXpProgress.text = Level.CurrentXp + "/" + Level.GetRequiredXp() + " " + "XP";
            }

            if (levelFillBarImage != null)
            {
                // Unity clamps Image.fillAmount to the range 0 to 1.
                levelFillBarImage.fillAmount = Level.GetLevelProgress();
            }
        }

        private void SetPrestigeLevelFrame(int prestige, int player)
        {
            // The third argument is passed as true.
            uiPrestigeLevel.SetPrestigeLevel(prestige, player, true);
        }
    }
}
