namespace TinyArmies.LiveMission
{
    /// <summary>
    /// The golden goat live mission, in which one player becomes the golden goat.
    /// </summary>
    public class LiveMissionGoldenGoat
    {
        public delegate void OnPlayerBecomeGoldenGoatHandler(int playerId);
        public static event OnPlayerBecomeGoldenGoatHandler OnPlayerBecomeGoldenGoat;
    }
}
