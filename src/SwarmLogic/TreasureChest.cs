using System;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// The treasure chamber's chest.
    /// </summary>
    [Serializable]
    public class TreasureChest
    {
    }
}
