namespace TinyArmies.UI
{
    /// <summary>
    /// A skill card in one of the slots of the cards selected for the battle.
    /// </summary>
    public class UISelectedSkillCard : UISkillCard
    {
    }
}
