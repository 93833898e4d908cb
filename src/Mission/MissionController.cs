using System;
using System.Collections.Generic;
using System.IO;
using FullSerializer;
using UnityEngine;

namespace TinyArmies.Mission
{
    /// <summary>
    /// The player's missions, done one after the other in the order of the missions file
    /// (Mission/missions.json beside the program); the current one counts the deeds that the battle
    /// reports. The current mission's index and count are kept in prefs.
    /// </summary>
    public class MissionController : MonoBehaviour
    {
        private const string IndexKey = "MissionIndex";
        private const string ValueKey = "MissionCurrentValue";

        public static MissionController Instance;

        private Mission currentMission;

        private void Awake()
        {
            Instance = this;
            currentMission = GetCurrentMission();
        }

        /// <summary>
        /// Counts the amount towards the current mission when it asks for this type and target and
        /// is not done yet.
        /// </summary>
        public void CheckMission(MissionType type, MissionTarget target, int amount)
        {
            if (currentMission == null || currentMission.IsDone() || currentMission.Type != type || currentMission.Target != target)
            {
                return;
            }

            currentMission.CurrentValue += amount;
            PlayerPrefs.SetInt(ValueKey, currentMission.CurrentValue);
        }

        /// <summary>Moves on from a done mission to the next one; the last one stays when done.</summary>
        public void CheckCurrentMission()
        {
            var index = PlayerPrefs.GetInt(IndexKey);
            var missions = GetAllMissionsForOverview();
            if (currentMission.IsDone() && index + 1 < missions.Count)
            {
                PlayerPrefs.SetInt(IndexKey, index + 1);
                PlayerPrefs.SetInt(ValueKey, 0);
                currentMission = missions[index + 1];
            }
        }

        public Mission GetCurrentMission()
        {
            var missions = GetAllMissionsForOverview();
            return missions[Mathf.Min(PlayerPrefs.GetInt(IndexKey), missions.Count - 1)];
        }

        /// <summary>
        /// Every mission, read afresh from the file: those before the current one are done, those
        /// after it not begun.
        /// </summary>
        public List<Mission> GetAllMissionsForOverview()
        {
            object result = null;
            var data = fsJsonParser.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Mission", "missions.json")));
            new fsSerializer().TryDeserialize(data, typeof(List<Mission>), ref result).AssertSuccess();
            var missions = (List<Mission>)result;
            var index = PlayerPrefs.GetInt(IndexKey);
            for (var i = 0; i < missions.Count; i++)
            {
                missions[i].CurrentValue = i < index ? missions[i].TargetValue : i == index ? PlayerPrefs.GetInt(ValueKey) : 0;
            }
            return missions;
        }
    }
}
