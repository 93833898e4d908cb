namespace TinyArmies
{
    /// <summary>
    /// What a reward gives: a currency (gold, globes, rubies, which the server calls gems), a skill card, a
    /// potion or an in-app item named by the reward's payload.
    /// </summary>
    public enum RewardType
    {
        None,
        Gold,
        Globes,
        Rubies,
        Skill,
        Potion,
        IabItem
    }
}
