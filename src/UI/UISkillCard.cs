using TinyArmies.ActiveSkills;

namespace TinyArmies.UI
{
    /// <summary>
    /// A skill card: its skill's name and one star shown per star of the card.
    /// </summary>
    public class UISkillCard : UiSkillCardBase
    {
        /// <summary>isInit: the card is drawn anew (the cards draw the same either way).</summary>
        public void InitSkillCard(ActiveSkillData skillData, bool isInit)
        {
            InitSkillCard(skillData);
            for (int i = 0; i < stars.Count; i++)
            {
                stars[i].SetActive(i < skillData.Stars);
            }
        }
    }
}
