/*
 * Splits touches on a skill button into a short tap and a long press. OnPointerDown stamps the
 * time, and Update fills a radial indicator with the elapsed share of the 0.6 second delay. Once
 * the delay passes, it opens the quick equip screen for the linked skill. Releasing before a third
 * of the delay uses the skill instead; a release between 0.2 and 0.6 seconds, or leaving the
 * button, does neither.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TinyArmies.UI
{
    public class UILongPressButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        [SerializeField]
        private UISkillButton skillButton;

        [SerializeField]
        private Image imageLongPressIndicator = null;

        private bool isPointerDown;
        /// <summary>
        /// Set once the delay has elapsed, even when OnLongPress returns early, so the release that
        /// follows never counts as a tap.
        /// </summary>
        private bool longPressTriggered;

        private float timePressStarted;
        private float longPressDelay = 0.6f;

        public void OnPointerDown(PointerEventData eventData)
        {
            this.timePressStarted = Time.time;
            this.isPointerDown = true;
            this.longPressTriggered = false;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            this.isPointerDown = false;
            this.imageLongPressIndicator.fillAmount = 0;

            // Trigger press if finger is pressed only shortly
            if (!this.longPressTriggered && (Time.time - this.timePressStarted) < (this.longPressDelay / 3f))
            {
                // The cut-off is longPressDelay / 3, which is 0.2 seconds with the default delay.
                this.OnPress();
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            this.isPointerDown = false;
            this.imageLongPressIndicator.fillAmount = 0;
        }

        private void OnEnable()
        {
            this.imageLongPressIndicator.fillAmount = 0;

            // Is on the right
            if (this.transform.localPosition.x > 0)
            {
                // Reset to default
                Vector3 imagePosition = this.imageLongPressIndicator.transform.localPosition;
                // For a button right of its parent's origin, the indicator sits 40 units to the
                // left at normal scale; the other branch puts it at +40 and mirrors it
                // horizontally with a negative x scale.
                imagePosition.x = -40;
                this.imageLongPressIndicator.transform.localPosition = imagePosition;
                this.imageLongPressIndicator.transform.localScale = Vector3.one;

                // Fill clockwise
                this.imageLongPressIndicator.fillClockwise = true;
            }

            // Is on the left
            else
            {
                // Reset to default
                Vector3 imagePosition = this.imageLongPressIndicator.transform.localPosition;
                imagePosition.x = 40;
                this.imageLongPressIndicator.transform.localPosition = imagePosition;
                this.imageLongPressIndicator.transform.localScale = new Vector3(-1f, 1f, 1f);

                // Fill counter clockwise
                this.imageLongPressIndicator.fillClockwise = true;
            }
        }

        private void OnDisable()
        {
            this.imageLongPressIndicator.fillAmount = 0;
            // Clearing the flags means a press cut off by disabling cannot fire a long press when
            // the button is shown again.
            this.longPressTriggered = false;
            this.isPointerDown = false;
        }

        private void Update()
        {
            if (Tutorial.TutorialController.Instance.IsInTutorial)
            {
                // In the tutorial, once the dialog index passes 6, neither fill nor long press
                // happens, though taps still go through OnPointerUp.
                if (Tutorial.TutorialController.Instance.CurrentDialogIndex > 6)
                {
                    return;
                }
            }

            if (this.isPointerDown == true && this.longPressTriggered == false)
            {
                if (Time.time - this.timePressStarted > this.longPressDelay)
                {
                    this.longPressTriggered = true;
                    this.OnLongPress();
                    this.imageLongPressIndicator.fillAmount = 0;
                }
                else
                {
                    // Fill is elapsed over delay, e.g. 0.3 seconds of 0.6 gives 0.5.
                    this.imageLongPressIndicator.fillAmount = (Time.time - this.timePressStarted) / this.longPressDelay;
                }
            }
        }

        private void OnLongPress()
        {
            // No quick equip in the Arrow Festival mission, for a dead player swarm or while it is
            // the golden goat; the press simply ends.
            if (LiveMission.LiveMissionController.Instance.GetCurrentLiveMissionType() == LiveMission.LiveMissionType.ArrowFestival)
            {
                return;
            }

            if (SwarmLogic.SwarmGroupController.Instance != null)
            {
                if (!SwarmLogic.SwarmGroupController.Instance.IsAlive())
                {
                    return;
                }

                if (SwarmLogic.SwarmGroupController.Instance.IsGoldenGoat)
                {
                    return;
                }
            }

            if (this.skillButton != null)
            {
                UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.QuickEquipSkillCard, skillButton.GetActiveSkillType());
            }
            else
            {
                // Without a linked skill button the screen opens with skill type None.
                UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.QuickEquipSkillCard, ActiveSkills.ActiveSkillType.None);
            }

            this.longPressTriggered = true;

            AnalyticsController.Instance.LogEvent("QuickEquipUsed");
        }

        private void OnPress()
        {
            if (this.skillButton != null)
            {
                this.skillButton.UseButton();
            }
        }
    }
}
