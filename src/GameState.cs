using UnityEngine;

namespace TinyArmies
{
    /// <summary>
    /// Session state shared by the scripts: the user id the backend gave this device ("-9999" until
    /// it is registered) and the mode of the match being played.
    /// </summary>
    public class GameState : MonoBehaviour
    {
        public enum PlayMode
        {
            Battle,
            Endless,
            Training,
            BossFight
        }

        public static GameState Instance;

        public string UserIdFromServer = "-9999";
        public PlayMode CurrentPlayMode;

        private void Awake()
        {
            Instance = this;
        }
    }
}
