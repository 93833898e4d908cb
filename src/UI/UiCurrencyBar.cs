using UnityEngine;

namespace TinyArmies.UI
{
    public class UiCurrencyBar : MonoBehaviour
    {
        #region HandleEvents

        /// <summary>
        /// Subscribed in Awake and dropped only in OnDestroy, so the bar keeps getting events while
        /// inactive and can turn itself back on.
        /// </summary>
        private void Awake()
        {
            MainUIController.OnGameScreenChanged += HandleOnGameScreenChanged;
        }

        private void OnDestroy()
        {
            MainUIController.OnGameScreenChanged -= HandleOnGameScreenChanged;
        }
        #endregion

        #region PrivateFunctions

        private void HandleOnGameScreenChanged(GameScreen gameScreen)
        {
            // The bar is shown only on the upgrade, shop, stats and upgrade-tab screens.
            gameObject.SetActive(gameScreen == GameScreen.Upgrades
                                 || gameScreen == GameScreen.Shop
                                 || gameScreen == GameScreen.Stats
                                 || gameScreen == GameScreen.SkillCardMenu
                                 || gameScreen == GameScreen.Hero
                                 || gameScreen == GameScreen.Potions
                                 || gameScreen == GameScreen.TreasureChamber);
        }
        #endregion
    }
}
