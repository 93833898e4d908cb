using System;

namespace TinyArmies
{
    /// <summary>
    /// A chest the shop offers (gold, xp, power-up, ad and video chests) with the reward it holds.
    /// </summary>
    [Serializable]
    public class ChestOffer
    {
        public Reward Reward;
    }
}
