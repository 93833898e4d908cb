/*
 * Holds the player's skill cards: the ones chosen for battle, kept in the order they were picked,
 * and the heroes' cards, looked up by id. SetSkillCardSelected changes the chosen list and raises
 * the selection event. While enabled, the controller listens for kills. Each kill by the local
 * player heals every chosen card and raises the health event once per card.
 */
using System.Collections.Generic;
using TinyArmies.SwarmLogic;
using UnityEngine;

namespace TinyArmies.ActiveSkills
{
    /// <summary>
    /// The player's skill cards: the ones selected for the battle, in their order of selection.
    /// </summary>
    public class SkillCardController : MonoBehaviour
    {
        public static SkillCardController Instance;

        public delegate void OnSkillCardSelectionStateChangedHandler(ActiveSkillData skillData, bool isAddedToSelectedSkillCards);
        public static event OnSkillCardSelectionStateChangedHandler OnSkillCardSelectionStateChanged;

        public delegate void OnSkillCardHealthChangedHandler(ActiveSkillData activeSkillData);
        public static event OnSkillCardHealthChangedHandler OnSkillCardHealthChanged;

        [SerializeField]
        private List<ActiveSkillData> selectedSkillCards = new List<ActiveSkillData>();

        /// <summary>The heroes' skill cards, found by their id.</summary>
        [SerializeField]
        private List<ActiveSkillData> heroSkillCards = new List<ActiveSkillData>();

        public ActiveSkillData GetHeroSkillDataById(int id)
        {
            // Find gives null when no card has the id; with duplicate ids the first card in the
            // list wins.
            return heroSkillCards.Find(card => card.Id == id);
        }

        public List<ActiveSkillType> GetCurrentSelectedSkillTypes()
        {
            return selectedSkillCards.ConvertAll(card => card.SkillType);
        }

        public List<ActiveSkillData> GetCurrentSelectedSkillCards()
        {
            // The list is copied, so callers can't change the selection, but the card objects are
            // shared, so health changes on them show through.
            return new List<ActiveSkillData>(selectedSkillCards);
        }

        /// <summary>Adds the card to the selected ones or takes it out, and tells it.</summary>
        public void SetSkillCardSelected(ActiveSkillData skillData, bool isSelected)
        {
            // Removing first keeps a card from being listed twice; re-selecting a chosen card
            // moves it to the end, and removing an absent card does nothing.
            selectedSkillCards.Remove(skillData);
            if (isSelected) selectedSkillCards.Add(skillData);
            if (OnSkillCardSelectionStateChanged != null) OnSkillCardSelectionStateChanged(skillData, isSelected);
        }

        void Awake()
        {
            Instance = this;
        }

        void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps a disabled or destroyed
            // controller from receiving kills.
            SwarmGroupController.OnPlayerKilled += HandleOnPlayerKilled;
        }

        void OnDisable()
        {
            SwarmGroupController.OnPlayerKilled -= HandleOnPlayerKilled;
        }

        /// <summary>A kill by the local player: each selected card gains SkillHealthGainPerKill, up to MaxSkillHealth.</summary>
        private void HandleOnPlayerKilled(int victimId, int killerId, bool victimWasPlayer, SwarmController.HitByType hitByType)
        {
            // Kills by bots or other players give no health.
            if (killerId != PhotonNetwork.player.ID)
                return;
            foreach (ActiveSkillData card in selectedSkillCards)
            {
                // For example, with a gain of 20 and a maximum of 100, a card at 90 health becomes
                // 100 rather than 110.
                card.Health = Mathf.Min(card.Health + Balancing.Instance.SkillHealthGainPerKill, Balancing.Instance.MaxSkillHealth);
                if (OnSkillCardHealthChanged != null) OnSkillCardHealthChanged(card);
            }
        }
    }
}
