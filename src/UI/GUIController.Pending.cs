namespace TinyArmies.UI
{
    /// <summary>
    /// Stands for UI/GUIController.cs (its Instance and Awake, copied) until that file is compiled
    /// in; this file goes then.
    /// </summary>
    public class GUIController : Photon.MonoBehaviour
    {
        public static GUIController Instance;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDisable()
        {
            Instance = null;
        }
    }
}
