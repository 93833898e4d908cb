using System;

namespace TinyArmies.Mission
{
    public enum MissionType { MapProp }

    public enum MissionTarget { Camp }

    /// <summary>
    /// A mission: do Goal times what its type and target name (e.g. take 3 camps).
    /// </summary>
    [Serializable]
    public class Mission
    {
        public MissionType Type;
        public MissionTarget Target;
        public int Goal;
        public int Progress;

        public bool IsDone()
        {
            return Progress >= Goal;
        }
    }
}
