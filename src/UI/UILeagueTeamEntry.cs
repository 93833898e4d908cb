/*
 * Fills one row of the league team list from a LeagueTeam and lets the player act on it.
 * InitTeamEntry stores the team, loads its logo, and writes its name and member count. It then
 * shows one state: team full, or a progress bar with a join button, an apply button (active or
 * greyed) or an in-verification marker. Which one depends on LeagueController's join state. The
 * two action methods, wired to the buttons, open a feedback screen, and applying also starts the
 * join period for this row's team.
 */
using TinyArmies.SwarmLogic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace TinyArmies.UI
{
    public class UILeagueTeamEntry : MonoBehaviour
    {
        // Team Entry
        [SerializeField]
        private Image teamImage;
        [SerializeField]
        private Image teamProgressImage;
        [SerializeField]
        private Text teamNameText;
        [SerializeField]
        private Text teamMemberCountText;
        [SerializeField]
        private Text teamFullMemberCountText;

        [SerializeField]
        private Button applyForTeamButton;

        [SerializeField]
        private GameObject inVerificationObject;

        [SerializeField]
        private Button joinTeamButton;

        [SerializeField]
        private GameObject goProgressBar;

        [SerializeField]
        private GameObject goTeamFull;

        /// <summary>
        /// Set only by InitTeamEntry; ActionOnApplyForTeam and GetTeamEntryId dereference it, so
        /// InitTeamEntry must run before either.
        /// </summary>
        private LeagueTeam leagueTeam;

        public void ActionOnApplyForTeam()
        {
            // Open League Screen in Apply For Team state
            UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.LeagueApplicationVerification);
            LeagueController.StartJoinTeamPeriode(this.leagueTeam.TeamId);
            // Tags the OneSignal user with the applied team, e.g. team 7 gives the value "Team7"
            // under the key "ApplyForTeam".
            OneSignal.SendTag("ApplyForTeam", "Team" + this.leagueTeam.TeamId);
        }

        public void ActionOnJoinTeam()
        {
            // Open League Screen in Join Team state
            UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.LeagueJoinTeam);
        }

        public int GetTeamEntryId()
        {
            return this.leagueTeam.TeamId;
        }

        public void InitTeamEntry(LeagueTeam team)
        {
            this.leagueTeam = team;

            // Load Team Image
            if (!string.IsNullOrEmpty(this.leagueTeam.TeamImageUrl))
            {
                StartCoroutine(Helpers.LoadImage(this.teamImage, this.leagueTeam.TeamImageUrl));
            }

            if (this.teamNameText != null)
            {
                this.teamNameText.text = this.leagueTeam.TeamName;
            }

            if (this.teamMemberCountText != null)
            {
                // Shows members over the balancing cap, e.g. 12 members with a cap of 20 gives
                // "12/20".
                this.teamMemberCountText.text = this.leagueTeam.MemberCount + "/" + Balancing.Instance.MaxLeagueTeamSize;
            }

            // Disable all GameObjects
            this.inVerificationObject.SetActive(false);
            // All state objects start hidden so an entry re-initialised for another team keeps no
            // button or marker from before; the branches below then enable only one.
            this.applyForTeamButton.gameObject.SetActive(false);
            this.joinTeamButton.gameObject.SetActive(false);
            this.goTeamFull.SetActive(false);

            // A team at or over the cap shows only the full panel, which always reads cap/cap, and
            // hides the logo and progress bar.
            if (this.leagueTeam.MemberCount >= Balancing.Instance.MaxLeagueTeamSize)
            {
                // Enable Team Full State
                this.goTeamFull.SetActive(true);
                this.teamFullMemberCountText.text = Balancing.Instance.MaxLeagueTeamSize + "/" + Balancing.Instance.MaxLeagueTeamSize;
                this.teamImage.enabled = false;
                this.goProgressBar.SetActive(false);
            }
            else
            {
                this.goProgressBar.SetActive(true);
                // Re-enables what the full state hides; the bar fill is members over cap, e.g. 5
                // of 20 gives 0.25.
                this.teamImage.enabled = true;

                // Percentage
                this.teamProgressImage.fillAmount = (float)this.leagueTeam.MemberCount / (float)Balancing.Instance.MaxLeagueTeamSize;

                // Join Button state
                if (LeagueController.CanPlayerJoinTeam())
                {
                    // Branch order sets priority: a player who can join sees the join button on
                    // the team they requested and an active apply button elsewhere; failing that,
                    // a pending join process, then membership in a team (id not -1), grey the
                    // apply buttons; otherwise apply stays active.
                    if (team.TeamId == LeagueController.LeagueJoinRequestedTeamId)
                    {
                        this.joinTeamButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        this.applyForTeamButton.gameObject.SetActive(true);
                        this.applyForTeamButton.interactable = true;
                    }
                }
                else if (LeagueController.LeagueJoinProcessStarted)
                {
                    // Verify Request State
                    if (team.TeamId == LeagueController.LeagueJoinRequestedTeamId)
                    {
                        // While the request is pending, only the requested team shows the
                        // verification marker, and every other row shows a greyed apply button.
                        this.inVerificationObject.SetActive(true);
                    }
                    else
                    {
                        // Inactive Button
                        this.applyForTeamButton.gameObject.SetActive(true);
                        this.applyForTeamButton.interactable = false;
                    }
                }
                else if (LeagueController.GetLeagueTeamId() != -1)
                {
                    // Inactive Button
                    this.applyForTeamButton.gameObject.SetActive(true);
                    this.applyForTeamButton.interactable = false;
                }
                else if (team.MemberCount >= Balancing.Instance.MaxLeagueTeamSize)
                {
                    // Team is full
                    this.applyForTeamButton.gameObject.SetActive(true);
                    this.applyForTeamButton.interactable = false;
                }
                else
                {
                    // Team Is not Full
                    this.applyForTeamButton.gameObject.SetActive(true);
                    this.applyForTeamButton.interactable = true;
                }
            }
        }
    }
}
