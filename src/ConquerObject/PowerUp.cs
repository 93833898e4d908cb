using System;

namespace TinyArmies.ConquerObject
{
    /// <summary>
    /// A power-up on the battle map: its kinds and the drop weights the balancing pairs with them.
    /// </summary>
    public class PowerUp
    {
        public enum PowerUpType
        {
            PowerStar,
            BoidMagnet,
            Bomb
        }

        [Serializable]
        public class PowerUpWeights
        {
            public int Weight;
            public PowerUpType PowerUpType;
        }
    }
}
