/*
 * Base for skill card views: it holds the slot data and skill data, optional name text, stars and
 * icon, and caches the Button on this object in Awake.
 */
using System.Collections.Generic;
using TinyArmies.ActiveSkills;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
    public class UiSkillCardBase : MonoBehaviour
    {
        #region FieldsNProperties

        [SerializeField]
        private Text text;

        [SerializeField]
        protected List<GameObject> stars;

        [SerializeField]
        protected Image icon;

        protected Button button;

        /// <summary>
        /// Returns -1 and logs an error when SlotData has not been assigned yet, so callers must
        /// check for -1.
        /// </summary>
        public int SlotId
        {
            get
            {
                if (SlotData != null)
                {
                    return SlotData.SlotId;
                }

                DebugController.LogError("Accessing UiSkillCardBase.SlotId before initialization, 'slotState' is currently NULL!");
                return -1;
            }
        }

        public SkillCardSlotData SlotData { get; set; }

        public ActiveSkillData ActiveSkillData;
        #endregion

        #region HandleEvents

        private void Awake()
        {
            button = GetComponent<Button>();
        }
        #endregion

        #region PrivateFunctions

        /// <summary>
        /// Meant for subclasses; skillData must be non-null when a text is assigned, because the
        /// label shows the skill type's enum name.
        /// </summary>
        protected void InitSkillCard(ActiveSkillData skillData)
        {
            ActiveSkillData = skillData;

            if (text != null)
            {
                text.text = ActiveSkillData.SkillType.ToString();
            }
        }
        #endregion
    }
}
