/*
 * Destroys its own GameObject once the delay passed to Init elapses; Invoke looks DestroyGo up by
 * name, so renaming it breaks this.
 */
using UnityEngine;

namespace TinyArmies
{
    public class DelayedDestroyGo : MonoBehaviour
    {
        #region Public methods

        public void Init(float delay)
        {
            Invoke("DestroyGo", delay);
        }

        #endregion

        #region Private methods

        private void DestroyGo()
        {
            Destroy(gameObject);
        }
 
        #endregion
    }
}
