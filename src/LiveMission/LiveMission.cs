/*
 * Base for a timed live mission that keeps a score per swarm group. InitLiveMission must run first
 * because it creates the score object the other methods use; StartLiveMission then sets the end
 * time, subscribes to group activation changes and seeds a zero score for every group. Subclasses
 * override Evaluate to pick a winner and call FinishMission, which reports it to the controller
 * and unsubscribes.
 */
using UnityEngine;
using System.Collections.Generic;
using TinyArmies.SwarmLogic;
using TinyArmies.ConquerObject;
using System.IO;

namespace TinyArmies.LiveMission
{
    public class LiveMission
	{
        public LiveMissionType LiveMissionType;
		public int EndTimeStamp;

        protected LiveMissionScore LiveMissionScore;

        public LiveMissionData LiveMissionData;

        internal LiveMissionController liveMissionController;

        public LiveMission()
        {
        }

        public virtual void InitLiveMission(LiveMissionData missionData, LiveMissionController controller)
        {
            liveMissionController = controller;
            LiveMissionType = missionData.LiveMissionType;
            LiveMissionData = missionData;
            LiveMissionScore = new LiveMissionScore();
        }

        public virtual void StartLiveMission(bool setEndTime)
        {
            DebugController.Log("StartLiveMission: " + LiveMissionType);

            if (setEndTime)
            {
                // EndTimeStamp is in Photon server milliseconds: a 300-second mission started at
                // 1,000,000 ends at 1,300,000. When setEndTime is false the field keeps its
                // current value, such as one read by DeserializeLiveMission.
                EndTimeStamp = PhotonNetwork.ServerTimestamp + LiveMissionData.DurationInSeconds * 1000;
            }

            SwarmsController.OnSwarmGroupActivationChanged += HandleOnSwarmGroupActivationChanged;

            // Init score
            foreach (SwarmGroupController groupControl in SwarmsController.Instance.GetAllSwarmGroups())
            {
                LiveMissionScore.InitScore(groupControl.GetGroupID(), 0);
            }
        }

        public virtual void StopLiveMission()
        {
            FinishMission(-1);
        }

        public Dictionary<int, int> GetLiveMissionScore()
        {
            return LiveMissionScore.GetCurrentScore();
        }

        public virtual byte[] SerializeLiveMission()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write(EndTimeStamp);

            byte[] scoreData = LiveMissionScore.Serialize();
            writer.Write(scoreData.Length); // scoreData.Length as 4 byte int
            writer.Write(scoreData);
            // The layout is a 4-byte end time, a 4-byte length and the score bytes; GetBuffer
            // returns the stream's whole internal buffer, so unused bytes may trail, and the
            // length prefix lets DeserializeLiveMission ignore them.
            return ms.GetBuffer();
        }
        public virtual void DeserializeLiveMission(byte[] data)
        {
            MemoryStream ms = new MemoryStream(data);
            BinaryReader br = new BinaryReader(ms);

            EndTimeStamp = br.ReadInt32();

            int count = br.ReadInt32(); // next 4 bytes as int to get length of next data
            LiveMissionScore.Deserialize(br.ReadBytes(count));
        }

		public virtual void Destroy()
		{
            SwarmsController.OnSwarmGroupActivationChanged -= HandleOnSwarmGroupActivationChanged;
		}

        protected virtual void FinishMission(int winnerID)
		{
            liveMissionController.FinishLiveMission(winnerID);

            // Destroy also removes this handler; removing a handler that is no longer attached has
            // no effect in C#.
            SwarmsController.OnSwarmGroupActivationChanged -= HandleOnSwarmGroupActivationChanged;
        }

        protected virtual void Evaluate()
        {
        }

        protected void HandleOnSwarmGroupActivationChanged(int swarmGroupID, bool isActive)
        {
            // A group joining a LastManStanding mission starts at -1, other mission types at 0;
            // Evaluate then runs so a subclass can react to the changed set of groups.
            if (isActive)
            {
                // Init score
                LiveMissionScore.InitScore(swarmGroupID, (LiveMissionType == LiveMissionType.LastManStanding ? -1 : 0));
            }
            else
            {
                // Remove score
                LiveMissionScore.Remove(swarmGroupID);
            }

            Evaluate();
        }
	}

}
