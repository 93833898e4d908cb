using System;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// A swarm group's upgrades: the factor on its skills' cool-downs.
    /// </summary>
    [Serializable]
    public class SwarmUpgrades
    {
        public float CoolDown = 1f;
    }
}
