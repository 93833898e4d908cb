/*
 * Keeps its GameObject alive across scene loads by marking it in Awake.
 */
using UnityEngine;

namespace TinyArmies
{
    public class DontDestroyOnLoad : MonoBehaviour
    {
        #region MonoBehaviour

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        #endregion
    }
}
