/*
 * Mission panel that shows the current mission and a list of all missions, filled only when
 * UITweenFrame reports the panel became visible. OnEnable hides it by alpha and subscribes. On a
 * visible event it first sets the current-mission widgets, which is skipped during the tutorial,
 * and then builds or refreshes the list. The first build instantiates one UIMissionListItem per
 * mission and stores it by mission ID; later calls only refresh those stored rows, so a mission
 * that appears afterwards gets no row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TinyArmies.Mission;
using TinyArmies.Tutorial;

namespace TinyArmies.UI
{
    public class UIMissionOverview : MonoBehaviour
    {
        #region INSPECTOR FIELD
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private GameObject MissionList;
        [SerializeField]
        private GameObject MissionListItemPref;
        [SerializeField]
        private Text allMissionTitleText;
        [SerializeField]
        private Localize currentMissionTitleText;
        [SerializeField]
        private Localize currentMissionDescText;
        [SerializeField]
        private Text currentMissionProgressText;
        [SerializeField]
        private Image currentMissionImage;
        #endregion

        /// <summary>
        /// Rows keyed by MissionID. The dictionary stays empty until the first visible event, and
        /// its emptiness is what chooses building over refreshing.
        /// </summary>
        private Dictionary<string, UIMissionListItem> uiMissionListItems = new Dictionary<string, UIMissionListItem>();

        #region PUBLIC METHODS
        public void ShowMissionOverview()
        {
            // Moves this panel to second-to-last among its siblings, so only the last sibling
            // draws above it; e.g. with 5 children it goes to index 3.
            var count = transform.parent.childCount;
            transform.SetSiblingIndex(count - 2);
        }
        #endregion

        #region UNITY
        void OnEnable()
        {
            // Starts hidden, and content is filled only when a visibility event arrives.
            ActivateContentPanel(false);
            UITweenFrame.OnMissionVisibilityChanged += HandleOnMissionVisibilityChanged;
        }

        void OnDisable()
        {
            UITweenFrame.OnMissionVisibilityChanged -= HandleOnMissionVisibilityChanged;
        }
        #endregion

        #region CALLBACKS
        private void HandleOnMissionVisibilityChanged(bool isVisible)
        {
            ActivateContentPanel(isVisible);
        }
        #endregion

        private void SetCurrentMission()
        {
            //only set current mission in non tutorial mode
            if (TutorialController.Instance.IsInTutorial)
            {
                return;
            }

            var mission = MissionController.Instance.GetCurrentMission();
            currentMissionTitleText.SetTerm(mission.DescriptionKey + ".Title", null);
            currentMissionDescText.SetTerm(mission.DescriptionKey, null);
            // Progress reads as current over target, e.g. 3 of 10 shows "3/10".
            currentMissionProgressText.text = mission.CurrentValue + "/" + mission.TargetValue;
            currentMissionImage.sprite = Resources.Load<Sprite>("MissionIcons/Mission_" + mission.MissionID.ToUpper());
        }

        private void SetAllMissions()
        {
            var missions = MissionController.Instance.GetAllMissionsForOverview();

            //this should only be the case on first init
            var missionDoneCount = 0;
            if (uiMissionListItems.Count == 0)
            {
                Helpers.ClearSlot(MissionList);

                for (var i = 0; i < missions.Count; i++)
                {
                    var mission = missions[i];
                    CreateMissionListItem(mission);

                    if (mission.IsDone())
                    {
                        missionDoneCount++;
                    }
                }
            }
            else
            {
                for (var i = 0; i < missions.Count; i++)
                {
                    var mission = missions[i];
                    RefreshMissionListItem(mission);

                    if (mission.IsDone())
                    {
                        missionDoneCount++;
                    }
                }
            }

            // E.g. 2 done out of 5 shows the localized all-missions text followed by " 2/5".
            allMissionTitleText.text = ScriptLocalization.Get("Mission.Overview.AllMissions") + " " + missionDoneCount + "/" + missions.Count;
        }

        private void RefreshMissionListItem(Mission.Mission mission)
        {
            // Missions that got no row in the first build are skipped without error.
            if (!uiMissionListItems.ContainsKey(mission.MissionID))
            {
                return;
            }

            var missionListItem = uiMissionListItems[mission.MissionID];
            missionListItem.Refresh(mission);
        }

        private void CreateMissionListItem(Mission.Mission mission)
        {
            var missionListItem = Instantiate(MissionListItemPref);
            missionListItem.transform.SetParent(MissionList.transform);
            // SetParent keeps the world transform, so local scale and z are reset afterwards to
            // fit the row into the list.
            missionListItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            var missionListItemPos = missionListItem.transform.localPosition;
            missionListItemPos.z = 0.0f;
            missionListItem.transform.localPosition = missionListItemPos;

            var uiMissionListItem = missionListItem.GetComponent<UIMissionListItem>();
            uiMissionListItem.Init(mission);

            // Dictionary.Add throws if two missions share an ID.
            uiMissionListItems.Add(uiMissionListItem.GetMissionID(), uiMissionListItem);
        }

        #region PRIVATE METHODS
        private void ActivateContentPanel(bool activate)
        {
            if (activate)
            {
                SetCurrentMission();
                SetAllMissions();
            }

            // Hiding changes only the alpha; the content is left as it was and is refilled on the
            // next show.
            canvasGroup.alpha = activate ? 1.0f : 0.0f;
        }
        #endregion
    }
}
