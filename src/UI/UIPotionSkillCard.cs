namespace TinyArmies.UI
{
    /// <summary>
    /// A card that shows a potion.
    /// </summary>
    public class UIPotionSkillCard : UiSkillCardBase
    {
    }
}
