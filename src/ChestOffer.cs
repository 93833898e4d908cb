using System;

namespace TinyArmies
{
    /// <summary>
    /// A chest the shop offers (gold, xp, power-up, ad and video chests).
    /// </summary>
    [Serializable]
    public class ChestOffer
    {
    }
}
