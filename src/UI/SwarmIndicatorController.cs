using UnityEngine;

namespace TinyArmies.UI
{
    /// <summary>
    /// The screen-edge indicators that point to objects off screen.
    /// </summary>
    public class SwarmIndicatorController : MonoBehaviour
    {
        public enum IndicatorType { LiveMissionMercenaryCamp }
    }
}
