/*
 * Shows the remaining upgrade time of one active skill and refreshes the text on every
 * TimeController tick while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
    public class UIUpgradeTimer : MonoBehaviour
    {
        #region FieldsNProperties

        [SerializeField]
        private Text timerText;

        private ActiveSkills.ActiveSkillData currentActiveSkillData;
        #endregion


        #region HandleEvents

        private void OnEnable()
        {
            TimeController.OnTickAction += HandleOnTickAction;
        }

        private void OnDisable()
        {
            TimeController.OnTickAction -= HandleOnTickAction;
        }

        #endregion



        #region PublicFunctions

        public void Init(ActiveSkills.ActiveSkillData activeSkillData)
        {
            currentActiveSkillData = activeSkillData;
            // Updates the text right away instead of waiting for the next tick.
            HandleOnTickAction();
        }

        #endregion

        #region PrivateFunctions

        private void HandleOnTickAction()
        {
            // Ticks before Init are ignored, leaving the text as it was.
            if (currentActiveSkillData == null)
            {
                return;
            }

            timerText.text = Helpers.GetTimeStringFromTimeSpan(currentActiveSkillData.GetUpgradeTimeLeft());
        }

        #endregion
    }
}
