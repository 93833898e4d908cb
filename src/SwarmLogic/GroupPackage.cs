/*
 * Packs a swarm group's state into bytes for sending between clients and unpacks it again. The
 * constructor takes a snapshot of the group's swarms, and GetBytes writes its fields in a fixed
 * order. ReadBytes reads them back in that same order, so the two methods must change together.
 * ToString gives a one-line form for logs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace TinyArmies.SwarmLogic
{
    /// <summary>
    /// A swarm group's update as it travels between the clients: when it was made (server time in
    /// ms), why, and each swarm of the group (id, boids, ground position, alive). Its bytes are the
    /// timestamp (8), the request type (1) and then 17 bytes a swarm.
    /// </summary>
    public class GroupPackage
    {
        public double Timestamp;
        public NetworkSwarmGroup.RequestType RequestType;
        public readonly List<(int id, int boids, Vector2 position, bool active)> Swarms = new List<(int, int, Vector2, bool)>();

        /// <summary>
        /// Only ReadBytes uses this, to fill a package from bytes instead of from a live group.
        /// </summary>
        private GroupPackage() { }

        public GroupPackage(SwarmGroupController group, NetworkSwarmGroup.RequestType requestType)
        {
            Timestamp = PhotonNetwork.ServerTimestamp;
            RequestType = requestType;
            // The true includes inactive swarms, so dead swarms are still sent, with active false.
            foreach (SwarmController swarm in group.GetComponentsInChildren<SwarmController>(true))
            {
                Swarms.Add((swarm.GetSwarmId(), swarm.BoidCount, Helpers.Vector3ToVector2(swarm.transform.position), swarm.gameObject.activeSelf));
            }
        }

        public byte[] GetBytes()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Timestamp);
            writer.Write((byte)RequestType);
            // Example: two swarms give 9 + 2 × 17 = 43 bytes.
            foreach (var swarm in Swarms)
            {
                writer.Write(swarm.id);
                writer.Write(swarm.boids);
                writer.Write(swarm.position.x);
                writer.Write(swarm.position.y);
                writer.Write(swarm.active);
            }
            return stream.ToArray();
        }

        public static GroupPackage ReadBytes(byte[] bytes)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
            GroupPackage package = new GroupPackage { Timestamp = reader.ReadDouble(), RequestType = (NetworkSwarmGroup.RequestType)reader.ReadByte() };
            // Each pass reads one swarm record until the stream ends; the swarm count is not
            // written, so it comes from the length.
            while (reader.BaseStream.Position < bytes.Length)
            {
                package.Swarms.Add((reader.ReadInt32(), reader.ReadInt32(), new Vector2(reader.ReadSingle(), reader.ReadSingle()), reader.ReadBoolean()));
            }
            return package;
        }

        public override string ToString()
        {
            // Inactive swarms are marked "off" before their boid count.
            return RequestType + " " + Timestamp + ": " + string.Join(", ", Swarms.Select(s => s.id + (s.active ? " " : " off ") + s.boids + " at " + s.position));
        }
    }
}
