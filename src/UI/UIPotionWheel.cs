/*
 * Potion wheel overlay, shown and hidden through MainUIController's visibility event and also
 * hidden when a leaderboard round finishes. Showing activates the wheel and its dark backdrop,
 * fades the backdrop in, and hands the current potion inventory to each wheel item. Hiding tells
 * each item to hide, fades the backdrop out, and deactivates both objects once that fade
 * completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
    public class UIPotionWheel : MonoBehaviour
    {
        #region INSPECTOR FIELD
        [SerializeField]
        private GameObject potionWheel;
        [SerializeField]
        private GameObject darkBackground;
        [SerializeField]
        private UIPotionWheelItem[] potionWheelItems;
        #endregion

        #region ACTIONS
        public void ActionOnCloseButtonTapped()
        {
            MainUIController.Instance.HidePotionWheel();
        }
        #endregion

        #region UNITY
        void Awake()
        {
            // The whole parent hierarchy survives scene loads together with this object.
            DontDestroyOnLoad(transform.parent.gameObject);
        }

        void OnEnable()
        {
            MainUIController.OnPotionWheelVisibilityChanged += HandleOnPotionWheelVisibilityChanged;
            // A finished round hides the wheel even if it was not shown, and Hide's fade then ends
            // by deactivating it.
            LeaderboardController.OnRoundFinished += HandleOnRoundFinished;
        }

        void OnDisable()
        {
            MainUIController.OnPotionWheelVisibilityChanged -= HandleOnPotionWheelVisibilityChanged;
            LeaderboardController.OnRoundFinished -= HandleOnRoundFinished;
        }
        #endregion

        #region CALLBACKS
        private void HandleOnRoundFinished(PhotonPlayer photonPlayer)
        {
            Hide();
        }

        private void HandleOnPotionWheelVisibilityChanged(bool visible)
        {
            if (visible)
            {
                Init();
            }
            else
            {
                Hide();
            }
        }
        #endregion

        #region PRIVATE METHODS
        private void Init()
        {
            var potionInventory = BuffController.Instance.GetPlayerPotionInventoryList();

            potionWheel.gameObject.SetActive(true);
            darkBackground.SetActive(true);
            darkBackground.GetComponent<Image>().DOKill(); // a fade-out still running would hide the wheel
            darkBackground.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            // Fades from fully transparent black to 65% alpha over 0.25 s.
            darkBackground.GetComponent<Image>().DOFade(0.65f, 0.25f);

            for (var i = 0; i < potionWheelItems.Length; i++)
            {
                potionWheelItems[i].Init(potionInventory);
            }
        }

        private void Hide()
        {
            for (var i = 0; i < potionWheelItems.Length; i++)
            {
                potionWheelItems[i].Hide();
            }
            // Snaps to 65% alpha first, so the fade-out covers the same range and time even if the
            // fade-in had not finished.
            darkBackground.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.65f);
            darkBackground.GetComponent<Image>().DOFade(0.0f, 0.25f).OnComplete(() =>
            {
                // Deactivation waits for the fade so that the backdrop is seen fading out.
                darkBackground.SetActive(false);
                potionWheel.gameObject.SetActive(false);
            });
        }
        #endregion
    }
}
