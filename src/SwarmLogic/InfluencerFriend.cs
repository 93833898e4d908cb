using System;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// A friend the influencer tracker rewards.
    /// </summary>
    [Serializable]
    public class InfluencerFriend
    {
    }
}
