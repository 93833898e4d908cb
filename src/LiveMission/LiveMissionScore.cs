using System.Collections.Generic;
using System.IO;

namespace TinyArmies.LiveMission
{
    /// <summary>
    /// The score of each swarm group (by group id) in a live mission.
    /// </summary>
    public class LiveMissionScore
    {
        private readonly Dictionary<int, int> score = new Dictionary<int, int>();

        public void InitScore(int groupId, int value)
        {
            score[groupId] = value;
        }

        public void AddScore(int groupId, int amount)
        {
            int value;
            score.TryGetValue(groupId, out value);
            score[groupId] = value + amount;
        }

        public void Remove(int groupId)
        {
            score.Remove(groupId);
        }

        public Dictionary<int, int> GetCurrentScore()
        {
            return new Dictionary<int, int>(score);
        }

        /// <summary>
        /// Layout: the number of entries, then group id and score of each, all as 4 byte ints.
        /// </summary>
        public byte[] Serialize()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write(score.Count);
            foreach (KeyValuePair<int, int> kvp in score)
            {
                writer.Write(kvp.Key);
                writer.Write(kvp.Value);
            }
            return ms.ToArray();
        }

        public void Deserialize(byte[] data)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(data));
            score.Clear();
            for (int count = reader.ReadInt32(); count > 0; count--)
            {
                score[reader.ReadInt32()] = reader.ReadInt32();
            }
        }
    }
}
