namespace TinyArmies.UI
{
    /// <summary>
    /// The slot a skill card sits in.
    /// </summary>
    public class SkillCardSlotData
    {
        public int SlotId;
    }
}
