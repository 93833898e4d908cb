using System;

namespace TinyArmies.Mission
{
    public enum MissionType { MapProp }

    public enum MissionTarget { Camp }

    /// <summary>
    /// A mission: do TargetValue times what its type and target name (e.g. take 3 camps). Its texts
    /// are the localization terms DescriptionKey and DescriptionKey + ".Title".
    /// </summary>
    [Serializable]
    public class Mission
    {
        public string MissionID;
        public string DescriptionKey;
        public MissionType Type;
        public MissionTarget Target;
        public int TargetValue;
        public int CurrentValue;

        public bool IsDone()
        {
            return CurrentValue >= TargetValue;
        }
    }
}
