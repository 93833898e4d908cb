using System;

namespace TinyArmies
{
    /// <summary>
    /// An amount of one reward type; Payload names the item for the types that need one (an in-app pack id).
    /// </summary>
    [Serializable]
    public class Reward
    {
        public RewardType RewardType;
        public int RewardValue;
        public string Payload;

        public Reward()
        {
        }

        public Reward(RewardType rewardType, int rewardValue, string payload = "")
        {
            RewardType = rewardType;
            RewardValue = rewardValue;
            Payload = payload;
        }

        public int GetRewardValue()
        {
            return RewardValue;
        }
    }
}
