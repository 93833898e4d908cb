using System;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// One player level of the AI settings.
    /// </summary>
    [Serializable]
    public class PlayerLevel
    {
    }
}
