/*
 * One row of the mission list. Init fills its localized title and description, icon and done state
 * from a mission, and Refresh later updates only the done state. Once the row's stored mission is
 * done, Refresh ignores further updates, so a finished row stays checked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TinyArmies.Mission;

namespace TinyArmies.UI
{
    public class UIMissionListItem : MonoBehaviour
    {
        #region INSPECTOR FIELD
        [SerializeField]
        private Localize missionTitleText;
        [SerializeField]
        private Localize missionDescText;
        [SerializeField]
        private Image missionImage;
        [SerializeField]
        private Image bgShadowImage;
        [SerializeField]
        private Image checkBoxImage;
        [SerializeField]
        private Sprite uncheckedSprite;
        [SerializeField]
        private Sprite checkedSprite;
        [SerializeField]
        private GameObject checkMark;

        [SerializeField]
        private Color32 missionDoneColor;
        [SerializeField]
        private Color32 missionNotDoneColor;
        #endregion

        private Mission.Mission currentMission;

        #region PUBLIC METHODS
        public void Init(Mission.Mission mission)
        {
            currentMission = mission;
            // Both terms come from DescriptionKey: the title uses the key plus ".Title", and the
            // description uses the bare key.
            missionTitleText.SetTerm(mission.DescriptionKey + ".Title", null);
            missionDescText.SetTerm(mission.DescriptionKey, null);
            // The icon is loaded from Resources by uppercased ID, e.g. ID "win5" loads
            // "MissionIcons/Mission_WIN5".
            missionImage.sprite = Resources.Load<Sprite>("MissionIcons/Mission_" + mission.MissionID.ToUpper());

            SetIsMissionDone(mission.IsDone());
        }

        public void Refresh(Mission.Mission mission)
        {
            // Checks the stored mission, not the new one, so a done row is frozen and keeps its
            // old mission reference.
            if (currentMission.IsDone())
            {
                return;
            }

            currentMission = mission;
            SetIsMissionDone(mission.IsDone());
        }

        public string GetMissionID()
        {
            // The overview keys its row dictionary by this ID.
            return currentMission.MissionID;
        }
        #endregion

        #region PRIVATE METHODS
        private void SetIsMissionDone(bool isDone)
        {
            if (isDone)
            {
                checkMark.SetActive(true);
                checkBoxImage.sprite = checkedSprite;
                bgShadowImage.color = missionDoneColor;
            }
            else
            {
                checkMark.SetActive(false);
                checkBoxImage.sprite = uncheckedSprite;
                bgShadowImage.color = missionNotDoneColor;
            }
        }
        #endregion
    }
}
