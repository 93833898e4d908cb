/*
 * Shows the open image when the page is open and the closed image otherwise, never both.
 */
using UnityEngine;
using UnityEngine.UI;
using TinyArmies;

namespace TinyArmies.UI
{
    public class UIPageIndicator : MonoBehaviour
    {
        [SerializeField]
        private Image ImageOpen;
        [SerializeField]
        private Image ImageClosed;

        public void SetOpenState(bool isOpen)
        {
            ImageOpen.enabled = isOpen;
            ImageClosed.enabled = !isOpen;
        }
    }
}
