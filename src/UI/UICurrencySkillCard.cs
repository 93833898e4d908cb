namespace TinyArmies.UI
{
    /// <summary>
    /// A card that shows a currency.
    /// </summary>
    public class UICurrencySkillCard : UiSkillCardBase
    {
    }
}
