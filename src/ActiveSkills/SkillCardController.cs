using System.Collections.Generic;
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

        [SerializeField]
        private List<ActiveSkillData> selectedSkillCards = new List<ActiveSkillData>();

        public List<ActiveSkillData> GetCurrentSelectedSkillCards()
        {
            return new List<ActiveSkillData>(selectedSkillCards);
        }

        /// <summary>Adds the card to the selected ones or takes it out, and tells it.</summary>
        public void SetSkillCardSelected(ActiveSkillData skillData, bool isSelected)
        {
            selectedSkillCards.Remove(skillData);
            if (isSelected) selectedSkillCards.Add(skillData);
            if (OnSkillCardSelectionStateChanged != null) OnSkillCardSelectionStateChanged(skillData, isSelected);
        }

        void Awake()
        {
            Instance = this;
        }
    }
}
