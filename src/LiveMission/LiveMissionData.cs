namespace TinyArmies.LiveMission
{
    /// <summary>
    /// One live mission of the controller's list: its type, how long it runs and the score that wins it.
    /// </summary>
    [System.Serializable]
    public class LiveMissionData
    {
        public LiveMissionType LiveMissionType;
        public int DurationInSeconds;
        public int TargetValue;
    }
}
