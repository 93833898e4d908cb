/*
 * One slot of the potion wheel for a single potion type set in the inspector. OnEnable snaps the
 * slot to a reset position pushed outward and makes it fully transparent. Init finds the amount of
 * its potion in the inventory, and SetState then tweens the slot back home at full alpha, tinted
 * by whether any are owned; Hide tweens it back out and transparent. The home and reset positions
 * are captured once, by whichever of OnEnable or Hide runs first. Tapping uses one potion, records
 * the usage if PlayerStats exists, and closes the wheel.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
    public class UIPotionWheelItem : MonoBehaviour
    {
        #region INSPECTOR FIELD
        [SerializeField]
        private Image potionImage;
        [SerializeField]
        private TextMeshProUGUI potionCounterText;
        [SerializeField]
        private Image frameImage;
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private Image amountImage;
        [SerializeField]
        private Button button;
        [SerializeField]
        private BuffEffect.BuffEffectType potionType;
        #endregion

        private Vector3 localPosition;
        private Vector3 localResetPosition;
        /// <summary>
        /// Guards the one-time capture of localPosition and localResetPosition.
        /// </summary>
        private bool isInit;

        #region ACTIONS
        public void ActionOnPotionTapped()
        {
            BuffController.Instance.UsePotionOfEffect(potionType);
            if (PlayerStats.Instance != null)
            {
                PlayerStats.Instance.AddPotionEffectUsage(potionType);
            }
            MainUIController.Instance.HidePotionWheel();
        }
        #endregion

        #region PUBLIC METHODS
        public void Init(List<BuffController.PotionInventoryInfo> potionInventory)
        {
            foreach (var potionItem in potionInventory)
            {
                // The first inventory entry of this slot's type wins; if none matches, the slot
                // shows zero.
                if (potionItem.Type != potionType)
                {
                    continue;
                }

                SetState(potionItem.Amount);
                return;
            }

            SetState(0);
        }

        public void Hide()
        {
            if (!isInit)
            {
                localPosition = transform.localPosition;
                // The reset position is 50 units opposite the direction from the slot's world
                // position to the world origin, e.g. a slot at world (0,100,0) gets its local
                // position plus (0,50,0). At the world origin the normalized vector is zero, so
                // the reset position equals home.
                localResetPosition = transform.localPosition - (Vector3.zero - transform.position).normalized * 50.0f;
                isInit = true;
            }

            // Fades to the same transparent tint OnEnable uses over 0.25 s while the slot moves
            // out to its reset position.
            potionImage.DOColor(new Color(0.0f, 1.0f, 1.0f, 0.0f), 0.25f);
            frameImage.DOColor(new Color(0.0f, 1.0f, 1.0f, 0.0f), 0.25f);
            backgroundImage.DOColor(new Color(0.0f, 1.0f, 1.0f, 0.0f), 0.25f);
            amountImage.DOColor(new Color(0.0f, 1.0f, 1.0f, 0.0f), 0.25f);
            potionCounterText.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.0f), 0.25f);
            transform.DOLocalMove(localResetPosition, 0.25f).SetEase(Ease.InQuint);
        }
        #endregion

        #region UNITY
        void OnEnable()
        {
            if (!isInit)
            {
                localPosition = transform.localPosition;
                localResetPosition = transform.localPosition - (Vector3.zero - transform.position).normalized * 50.0f;
                isInit = true;
            }

            transform.localScale = Vector3.one;
            // Each show starts from the reset position and transparent, so the tweens in SetState
            // animate the slot in.
            transform.localPosition = localResetPosition;
            potionImage.color = new Color(0.0f, 1.0f, 1.0f, 0.0f);
            frameImage.color = new Color(0.0f, 1.0f, 1.0f, 0.0f);
            backgroundImage.color = new Color(0.0f, 1.0f, 1.0f, 0.0f);
            amountImage.color = new Color(0.0f, 1.0f, 1.0f, 0.0f);
            potionCounterText.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }

        void OnDisable()
        {
            // The slot stays at zero scale while disabled, and OnEnable restores unit scale.
            transform.localScale = Vector3.zero;
        }
        #endregion

        #region PRIVATE METHODS
        private void SetState(int count)
        {
            // Owned potions get white images; with a count of zero the red channel is 0, giving a
            // cyan tint, while the counter text stays white either way.
            var isActive = count > 0;

            potionImage.DOColor(new Color(isActive ? 1.0f : 0.0f, 1.0f, 1.0f, 1.0f), 0.25f);
            frameImage.DOColor(new Color(isActive ? 1.0f : 0.0f, 1.0f, 1.0f, 1.0f), 0.25f);
            backgroundImage.DOColor(new Color(isActive ? 1.0f : 0.0f, 1.0f, 1.0f, 1.0f), 0.25f);
            amountImage.DOColor(new Color(isActive ? 1.0f : 0.0f, 1.0f, 1.0f, 1.0f), 0.25f);
            potionCounterText.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), 0.25f);
            potionCounterText.text = string.Empty + count;

            // On the main screen the button is off regardless of count; on other screens it is on
            // only when at least one potion is owned.
            button.enabled = MainUIController.Instance.CurrentGameScreen == GameScreen.MainScreen ? false : isActive;
            transform.DOLocalMove(localPosition, 0.5f).SetEase(Ease.OutQuint);
        }
        #endregion
    }
}
