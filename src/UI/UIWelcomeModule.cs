/*
 * Steps through a fixed list of welcome pages and their indicators, then closes.
 */
using UnityEngine;

namespace TinyArmies.UI
{
    public class UIWelcomeModule : MonoBehaviour
    {
        #region FieldsNProperties

        [SerializeField]
        private GameObject[] pages;

        [SerializeField]
        private UIPageIndicator[] pageIndicators;

        private int pageIndex;
        #endregion



        #region PublicFunctions

        /// <summary>
        /// With three pages, two calls go 0→1→2 and the third closes; pageIndicators needs at least
        /// as many entries as pages.
        /// </summary>
        public void ActionNextPage()
        {
            if (pageIndex + 1 < pages.Length)
            {
                pages[pageIndex].SetActive(false);
                pages[pageIndex + 1].SetActive(true);

                pageIndicators[pageIndex].SetOpenState(false);
                pageIndicators[pageIndex +1].SetOpenState(true);
                pageIndex++;
            }
            else
            {
                ActionClose();
            }
        }

        public virtual void ActionClose()
        {
            gameObject.SetActive(false);
        }

    
        #endregion
    }
}
