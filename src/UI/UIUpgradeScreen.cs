/*
 * Runs the upgrade screen: four tab panels (skills, heroes, treasure, potions) driven by toggles,
 * plus the post-match reward sequence. MainUIController's refresh event passes two untyped
 * parameters to InitScreen. The first picks the tab, and the second is either an ActiveSkillData
 * that has finished repairing or a bool that asks for the battle reward animation. That animation
 * opens the score feedback screen and reports the player's rank, then waits for the level-up
 * animation to finish. Separately, when the match-result reward animation ends, a gold particle is
 * spawned that flies to the gold target, and the session's gold is then credited to the player.
 */
using System.Collections;
using System.Collections.Generic;
using TinyArmies.ActiveSkills;
using TinyArmies.Mobile_Heroes;
using UnityEngine;
using UnityEngine.UI;
using TinyArmies.SwarmLogic;
using SA.Common.Pattern;

namespace TinyArmies.UI
{
    public class UIUpgradeScreen : MonoBehaviour
    {
        #region Delegates

        public delegate void OnGameResultKnownHandler(int rank);
        public static event OnGameResultKnownHandler OnGameResultKnown;

        /// <summary>
        /// Raised by every tab action, even when the tab is being hidden.
        /// </summary>
        public delegate void OnUpgradeTabChangedHandler(GameScreen gameScreen);
        public static event OnUpgradeTabChangedHandler OnUpgradeTabChanged;

        public delegate void OnSkillRepairFinishHandler(ActiveSkillData activeSkillData);
        public static event OnSkillRepairFinishHandler OnSkillRepairFinish;
        #endregion

        #region FieldNProperties

        [SerializeField]
        private GameObject goSkillMenu;

        [SerializeField]
        private GameObject goHeroMenu;

        [SerializeField]
        private GameObject goTreasureMenu;

        [SerializeField]
        private GameObject goPotionMenu;

        [SerializeField]
        private Toggle toggleSkills;

        [SerializeField]
        private Toggle toggleHeroes;

        [SerializeField]
        private Toggle toggleTreasure;
    
        [SerializeField]
        private Toggle togglePotions;

        [SerializeField]
        private GameObject battleRewardAnimationPrefab;

        private bool isLevelUpAnimationActive;
        #endregion




        #region PublicFunctions

        public void ActionClose()
        {
            MainUIController.Instance.OpenScreen(GameScreen.MainScreen);
        }
    
        /// <summary>
        /// Every tab action first hides all four panels, then shows its own only when show is true;
        /// with false, all four stay hidden.
        /// </summary>
        public void ActionShowSkills(bool show)
        {
            HideAllTabScreens();
            goSkillMenu.SetActive(show);

            if (OnUpgradeTabChanged != null)
            {
                OnUpgradeTabChanged(GameScreen.SkillCardMenu);
            }
        }
    
        public void ActionShowHeros(bool show)
        {
            HideAllTabScreens();
            goHeroMenu.SetActive(show);

            if (OnUpgradeTabChanged != null)
            {
                OnUpgradeTabChanged(GameScreen.Hero);
            }
        }
    
        public void ActionShowTreasureChamber(bool show)
        {
            HideAllTabScreens();
            goTreasureMenu.SetActive(show);
            // The treasure room is initialised with this screen each time its tab is selected,
            // whether or not it is being shown.
            goTreasureMenu.GetComponent<UiTreasureRoom>().Init(this);

            if (OnUpgradeTabChanged != null)
            {
                OnUpgradeTabChanged(GameScreen.TreasureChamber);
            }
        }

        public void ActionShowPotions(bool show)
        {
            HideAllTabScreens();
            goPotionMenu.SetActive(show);

            if (OnUpgradeTabChanged != null)
            {
                OnUpgradeTabChanged(GameScreen.Potions);
            }
        }
    

        /// <summary>
        ///     parameter: type: GameScreen. specifies the currently visible window in menu
        ///     parameter2: type: bool. True = play battle reward animation, false = no animation
        /// </summary>
        public void InitScreen(object parameter, object parameter2)
        {
            // When parameter matches one of the four tab screens, exactly that toggle is on; any
            // other GameScreen turns all four off, and a non-GameScreen value leaves them
            // untouched.
            if (parameter is GameScreen)
            {
                toggleSkills.isOn = (GameScreen) parameter == GameScreen.SkillCardMenu;
                toggleHeroes.isOn = (GameScreen) parameter == GameScreen.Hero;
                toggleTreasure.isOn = (GameScreen)parameter == GameScreen.TreasureChamber;
                togglePotions.isOn = (GameScreen)parameter == GameScreen.Potions;
            }

            // The as-cast yields null when parameter2 is a bool or missing, so the repair event
            // fires only for a real ActiveSkillData.
            ActiveSkillData activeSkillData = parameter2 as ActiveSkillData;
            if (activeSkillData != null && OnSkillRepairFinish != null)
            {
                OnSkillRepairFinish(activeSkillData);
            }

            int gold = GameController.Instance.GoldCollectedInSession + GameController.Instance.BonusGoldCollectedInSession;
            // With no gold from the session and no points there is nothing to celebrate, so the
            // reward animation is skipped.
            if (gold == 0 && GameController.Instance.GamePoints == 0)
            {
                return;
            }

            // True starts the animation, false plays nothing (see above).
            if (parameter2 is bool && (bool)parameter2)
            {
                // The cast is only evaluated after the is check succeeds, so a null or non-bool
                // parameter2 plays nothing.
                StartCoroutine(PlayBattleRewardAnimation());
            }
        }

        public Vector3 GetChildObjectPosition(RewardType rewardType)
        {
            // Maps a reward type to the screen position of its tween target; Globes use the Mana
            // target, and unlisted types return Vector3.zero.
            switch (rewardType)
            {
                case RewardType.Skill:
                    return MonoSingleton<UiTweenTargetController>.Instance.GetTweenTargetPosition(UiTweenTarget.TweenTargetType.Skill);
                case RewardType.Potion:
                    return MonoSingleton<UiTweenTargetController>.Instance.GetTweenTargetPosition(UiTweenTarget.TweenTargetType.Potion);
                case RewardType.Globes:
                    return MonoSingleton<UiTweenTargetController>.Instance.GetTweenTargetPosition(UiTweenTarget.TweenTargetType.Mana);
                case RewardType.Rubies:
                    return MonoSingleton<UiTweenTargetController>.Instance.GetTweenTargetPosition(UiTweenTarget.TweenTargetType.Rubies);
                case RewardType.Gold:
                    return MonoSingleton<UiTweenTargetController>.Instance.GetTweenTargetPosition(UiTweenTarget.TweenTargetType.Gold);
                default:
                    return Vector3.zero;
            }
        }

        /// <summary>
        /// Available from the component's context menu in the editor; it overwrites GamePoints with
        /// 5000 so that the sequence has something to show.
        /// </summary>
        [ContextMenu("TestPlayBattleRewardAnimation")]
        public void TestPlayBattleRewardAnimation()
        {
            GameController.Instance.GamePoints = 5000;
            StartCoroutine(PlayBattleRewardAnimation());
        }

        #endregion

        #region PrivateFunctions

        private void HandleOnLevelUpAnimationFinished()
        {
            isLevelUpAnimationActive = false;
            // Removes itself, so each run of the reward animation holds exactly one subscription.
            UIPlayerProgression.OnLevelUpAnimationFinished -= HandleOnLevelUpAnimationFinished;
        }
        
        private IEnumerator PlayBattleRewardAnimation()
        {
            // Set before subscribing, so a finish event that arrives later always clears it.
            isLevelUpAnimationActive = true;

            UIPlayerProgression.OnLevelUpAnimationFinished += HandleOnLevelUpAnimationFinished;

            UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.ScoreReward);

            Singleton<GooglePlayManager>.Instance.UnlockAchievementById("ACHIEVEMENT_ID_PLACEHOLDER");
            Singleton<GooglePlayEvents>.Instance.SumbitEvent("EVENT_ID_PLACEHOLDER");


            // The rank is reported only when a leaderboard exists and someone listens.
            if (OnGameResultKnown != null && LeaderboardUI.Instance != null)
            {
                OnGameResultKnown(LeaderboardUI.Instance.GetPlayerRank(PhotonNetwork.player.UserId));
            }
        
            yield return new WaitForSeconds(0.5f);

            // One WaitForSeconds is reused for every poll rather than allocating one each loop.
            WaitForSeconds delay = new WaitForSeconds(0.1f);

            // Polls every 0.1 s until the level-up handler clears the flag; if that event never
            // comes, the loop runs until the coroutine stops with the object.
            while (isLevelUpAnimationActive)
            {
                yield return delay;
            }

            yield return new WaitForSeconds(3.3f);
        }


        private void HideAllTabScreens()
        {
            goSkillMenu.SetActive(false);
            goHeroMenu.SetActive(false);
            goTreasureMenu.SetActive(false);
            goPotionMenu.SetActive(false);
        }

        #endregion

        #region HandleEvents

        private void OnEnable()
        {
            // Subscribed only while enabled, so refreshes and reward finishes are ignored while
            // the screen is inactive.
            MainUIController.OnRefreshScreen += HandleOnRefreshScreen;
            UIMatchResultRewards.OnMatchResultRewardAnimationFinish += HandleOnMatchResultRewardAnimationFinish;
        }
    
        private void OnDisable()
        {
            MainUIController.OnRefreshScreen -= HandleOnRefreshScreen;
            UIMatchResultRewards.OnMatchResultRewardAnimationFinish -= HandleOnMatchResultRewardAnimationFinish;
        }
    
        private void HandleOnRefreshScreen(GameScreen gameScreen, object parameter, object parameter2)
        {
            InitScreen(parameter, parameter2);
        }

        private void HandleOnMatchResultRewardAnimationFinish(Vector3 startPosition)
        {
            StartCoroutine(PlayGoldRewardAnimation(startPosition));
        }

        private IEnumerator PlayGoldRewardAnimation(Vector3 startPosition)
        {
            GameObject battleRewardAnimationObject = Instantiate(battleRewardAnimationPrefab, startPosition, Quaternion.identity);
            // Parented to this screen, so the particle lives and dies with it.
            battleRewardAnimationObject.transform.SetParent(transform);

            {
                UIRewardAnimation battleRewardAnimationScript = battleRewardAnimationObject.GetComponent<UIRewardAnimation>();
                // Flies toward the gold tween target; the gold is credited only after the 1.7 s
                // wait.
                battleRewardAnimationScript.InitAnimation(GetChildObjectPosition(RewardType.Gold), 1, true);
                yield return new WaitForSeconds(1.7f);
            }

            int collectedGold = GameController.Instance.GoldCollectedInSession + GameController.Instance.BonusGoldCollectedInSession;
            // Points are converted at the balancing rate and rounded, then the collected gold is
            // added; for example, 5000 points at a rate of 0.1 plus 120 collected gold gives 500 +
            // 120 = 620.
            int gold = Mathf.RoundToInt(GameController.Instance.GamePoints * Balancing.Instance.EndlessPointToGold) + collectedGold;
            Player.Instance.AddReward(new Reward(RewardType.Gold, gold, string.Empty));
            PlayerStats.Instance.TotalCollectedGold += (uint)gold;
            
            Dictionary<string, object> properties = new Dictionary<string, object>();
        
            properties.Add("Gold", gold);
            AnalyticsController.Instance.LogEvent("MatchFinished", properties);
        }

        #endregion
    }
}
