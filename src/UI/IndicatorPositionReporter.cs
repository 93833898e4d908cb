using UnityEngine;

namespace TinyArmies.UI
{
    /// <summary>
    /// While enabled, the swarm indicators point to this object with the indicator of its type.
    /// </summary>
    public class IndicatorPositionReporter : MonoBehaviour
    {
        public SwarmIndicatorController.IndicatorType IndiciatorType;
    }
}
