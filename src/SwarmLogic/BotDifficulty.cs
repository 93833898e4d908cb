using System;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// One bot difficulty of the AI settings.
    /// </summary>
    [Serializable]
    public class BotDifficulty
    {
    }
}
