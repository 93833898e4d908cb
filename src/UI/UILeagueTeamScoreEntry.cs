/*
 * Builds one row of a league scoreboard. Team name, rank and logo are set at once, while the score
 * text counts up and the progress bar fills over two seconds after a one second delay, both
 * through DOTween. Rank 1 gets leader sprites. The isShort flag drops the score label and leaves
 * the rank image's position as it is.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace TinyArmies.UI
{
    public class UILeagueTeamScoreEntry : MonoBehaviour
    {
        // Team Entry
        [SerializeField]
        private Image teamImage;
        [SerializeField]
        private Image teamRankImage;
        [SerializeField]
        private Image teamProgressImage;
        [SerializeField]
        private Image playerteamImage;
        [SerializeField]
        private Text teamNameText;
        [SerializeField]
        private Text teamScoreText;
        [SerializeField]
        private Text teamRankText;
        [SerializeField]
        private Sprite teamProgressLeaderSprite;
        [SerializeField]
        private Sprite teamProgressSprite;
        [SerializeField]
        private Sprite teamRankLeaderSprite;
        [SerializeField]
        private Sprite teamRankSprite;

        private LeagueTeam leagueTeam;

        private bool isShort;
        /// <summary>
        /// Localized text for the "Score" key, fetched in InitTeamScoreEntry and appended after the
        /// number in every tween step unless isShort is set.
        /// </summary>
        private string locaPoints = string.Empty;

        public void InitTeamScoreEntry(LeagueTeam team, int rank, int maxScore, bool isShort = false)
        {
            this.isShort = isShort;
            this.leagueTeam = team;

            this.teamNameText.text = this.leagueTeam.TeamName;
            this.locaPoints = ScriptLocalization.Get("Score");
            this.teamRankText.text = rank + ".";
            // Starts from zero with an empty bar so the tweens below animate up from nothing
            // rather than jumping.
            this.teamScoreText.text = "0" + (this.isShort ? string.Empty : " " + this.locaPoints);
            this.teamProgressImage.fillAmount = 0;

            if (this.playerteamImage != null)
            {
                // The highlight shows only on the row whose team id equals the player's own league
                // team id.
                this.playerteamImage.gameObject.SetActive(this.leagueTeam.TeamId == LeagueController.GetLeagueTeamId());
            }

            // Tweens a float from 0 to the team score; DoScoreTween receives each intermediate
            // value.
            DOTween.To(DoScoreTween, 0, this.leagueTeam.TeamScore, 2f).SetDelay(1f);
            // Fill is score over the highest score, e.g. 750 of 1000 gives 0.75; none while all are 0.
            this.teamProgressImage.DOFillAmount(maxScore > 0 ? (float)team.TeamScore / maxScore : 0f, 2f).SetDelay(1f);
            if (rank == 1)
            {
                this.teamProgressImage.sprite = this.teamProgressLeaderSprite;
                this.teamRankImage.sprite = this.teamRankLeaderSprite;
                if (!this.isShort)
                {
                    this.teamRankImage.transform.localScale = Vector3.one;
                    this.teamRankImage.rectTransform.localPosition = new Vector3(128, 0, 0);
                }
            }
            else
            {
                this.teamProgressImage.sprite = this.teamProgressSprite;
                this.teamRankImage.sprite = this.teamRankSprite;
                // Non-leader ranks are drawn at 80% size; the leader is set back to full size only
                // when not short.
                this.teamRankImage.transform.localScale = Vector3.one * 0.8f;
                if (!this.isShort)
                {
                    this.teamRankImage.rectTransform.localPosition = new Vector3(128, 5, 0);
                }
            }

            // Load Team Image
            if (this.teamImage != null && !string.IsNullOrEmpty(this.leagueTeam.TeamImageUrl))
            {
                StartCoroutine(Helpers.LoadImage(this.teamImage, this.leagueTeam.TeamImageUrl));
            }
        }

        private void DoScoreTween(float score)
        {
            // Truncates the tweened float and formats it with the game culture's thousands
            // separators, e.g. 12345.7 becomes 12345, shown as "12,345" under an English culture.
            this.teamScoreText.text = ((int)score).ToString("n0", GameController.CultureInfo)
                + (this.isShort ? string.Empty : " " + this.locaPoints);
        }
    }
}
