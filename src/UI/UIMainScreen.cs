/*
 * Drives the main menu. Its button actions forward to MainUIController screens, the level dropdown
 * writes the chosen play scene to NetworkController, and two selected-skill slots mirror
 * SkillCardController's current selection. OnEnable rebuilds the dropdown from the PlayScene enum,
 * sets the hero icon and lock text from the hero unlock state, and subscribes to skill-selection
 * and save-load events; OnDisable unsubscribes from both. Both events lead to the same refresh,
 * which rereads the whole selection instead of applying the single change it was told about, so
 * after any event the slots match the controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TinyArmies;
using TinyArmies.Hero;
using TinyArmies.ActiveSkills;
using TinyArmies.Mission;

namespace TinyArmies.UI
{
    public class UIMainScreen : MonoBehaviour
    {
        #region SERIALIZED FIELDS
        [SerializeField]
        private Dropdown levelDropDown;
        [SerializeField]
        private UISelectedSkillCard selectedSkill1;
        [SerializeField]
        private UISelectedSkillCard selectedSkill2;
        [SerializeField]
        private Image heroIconBackgroundImage;
        [SerializeField]
        private Sprite heroIconSprite;
        [SerializeField]
        private Sprite heroIconLockSprite;
        [SerializeField]
        private GameObject heroLockedText;
        #endregion

        #region ACTIONS
        public void ActionOpenSettings()
        {
            MainUIController.Instance.OpenScreen(GameScreen.Options);
        }

        public void ActionOpenLeague()
        {
            MainUIController.Instance.OpenLeague();
        }

        public void ActionOpenClan()
        {
            MainUIController.Instance.OpenScreen(GameScreen.Clan);
        }

        public void ActionOpenStats()
        {
            MainUIController.Instance.OpenScreen(GameScreen.Stats);
        }

        public void ActionOpenShop()
        {
            MainUIController.Instance.OpenScreen(GameScreen.Shop, Enums.IabShopType.Currency);
        }

        public void ActionOpenSkills()
        {
            // Skills and heroes share the Upgrades screen, and the second argument picks the
            // sub-screen shown inside it.
            MainUIController.Instance.OpenScreen(GameScreen.Upgrades, GameScreen.SkillCardMenu);
        }

        public void ActionOpenHeroes()
        {
            MainUIController.Instance.OpenScreen(GameScreen.Upgrades, GameScreen.Hero);
        }

        public void ActionPlay()
        {
            MainUIController.Instance.CheckAndStartBattle();
        }

        public void OnLevelValueChanged()
        {
            // The dropdown's selected index is cast straight to a PlayScene value, so the option
            // order built in OnEnable decides which scene each entry selects.
            NetworkController.Instance.CurrentPlayScene = (NetworkController.PlayScene)levelDropDown.value;
        }
        #endregion

        #region UNITY
        void OnEnable()
        {
            SkillCardController.OnSkillCardSelectionStateChanged += HandleOnSkillCardSelectionStateChanged;
            SaveController.OnSaveGameLoaded += HandleOnSaveGameLoaded;

            levelDropDown.ClearOptions();
            // Options follow enum declaration order, one per PlayScene value except
            // SwarmPrototype_scene, which is never offered; each option's text is the enum name.
            NetworkController.PlayScene[] playSceneArray = (NetworkController.PlayScene[])Enum.GetValues(typeof(NetworkController.PlayScene));
            List<Dropdown.OptionData> dropDownOptions = new List<Dropdown.OptionData>();
            foreach (NetworkController.PlayScene playScene in playSceneArray)
            {
                if (playScene == NetworkController.PlayScene.SwarmPrototype_scene)
                {
                    continue;
                }
                dropDownOptions.Add(new Dropdown.OptionData { text = playScene.ToString() });
            }
            levelDropDown.options = dropDownOptions;

            // The lock sprite and the locked text come from the same unlock check, so the text is
            // shown exactly when the lock sprite is.
            if (HeroSkillController.Instance.IsHeroLogicUnlocked())
            {
                heroIconBackgroundImage.sprite = heroIconSprite;
            }
            else
            {
                heroIconBackgroundImage.sprite = heroIconLockSprite;
            }
            heroLockedText.SetActive(!HeroSkillController.Instance.IsHeroLogicUnlocked());

            // Reuses the selection handler, which ignores both arguments, so the slots are filled
            // once on enable before any event arrives.
            HandleOnSkillCardSelectionStateChanged(null, false);
        }

        void OnDisable()
        {
            SkillCardController.OnSkillCardSelectionStateChanged -= HandleOnSkillCardSelectionStateChanged;
            SaveController.OnSaveGameLoaded -= HandleOnSaveGameLoaded;
        }
        #endregion

        #region CALLBACKS
        private void HandleOnSaveGameLoaded()
        {
            // A loaded save can change the stored selection, so the slots are refreshed the same
            // way as on a selection change.
            HandleOnSkillCardSelectionStateChanged(null, false);
        }

        private void HandleOnSkillCardSelectionStateChanged(ActiveSkillData skillData, bool isAddedToSelectedSkillCards)
        {
            // The arguments are ignored and the full current list is reread each time, which
            // covers removals as well as additions.
            InitSelectedSkillCards(SkillCardController.Instance.GetCurrentSelectedSkillCards(), true);
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// initializes selected skill cards. if a skill card is missing, an empty one is initialized
        /// </summary>
        private void InitSelectedSkillCards(List<ActiveSkillData> currentSelectedSkillCards, bool isInit)
        {
            // With one selected card, slot 1 shows it and slot 2 gets an empty card; with three or
            // more, only the first two are shown.
            if (currentSelectedSkillCards.Count == 0)
            {
                InitSelectedSkillCard(selectedSkill1, new ActiveSkillData(), isInit);
                InitSelectedSkillCard(selectedSkill2, new ActiveSkillData(), isInit);
            }
            else if (currentSelectedSkillCards.Count == 1)
            {
                InitSelectedSkillCard(selectedSkill1, currentSelectedSkillCards[0], isInit);
                InitSelectedSkillCard(selectedSkill2, new ActiveSkillData(), isInit);
            }
            else
            {
                InitSelectedSkillCard(selectedSkill1, currentSelectedSkillCards[0], isInit);
                InitSelectedSkillCard(selectedSkill2, currentSelectedSkillCards[1], isInit);
            }
        }

        #region PRIVATE METHODS
        /// <summary>
        /// Takes the base UISkillCard type so either slot field can be passed; isInit is forwarded
        /// unchanged and every caller here passes true.
        /// </summary>
        private void InitSelectedSkillCard(UISkillCard skillCard, ActiveSkillData skillData, bool isInit)
        {
            skillCard.InitSkillCard(skillData, isInit);
        }
        #endregion
        #endregion
    }
}
