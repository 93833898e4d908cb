/*
 * Shows, after the player is killed, the league team of the killer, read from the killer's Photon
 * custom property "Team". The panel is hidden when no league is in playing state, when the killer
 * has no team (solo match) or when the id matches no team in the balancing data.
 */
using TinyArmies.SwarmLogic;
using UnityEngine;

namespace TinyArmies.UI
{
    public class UILeagueTeamMembership : MonoBehaviour
    {
        [SerializeField]
        private GameObject leagueObject;

        [SerializeField]
        private TMPro.TextMeshProUGUI teamNameText;

        public void Init(PhotonPlayer killedByPhotonPlayer)
        {
            if (!LeagueController.IsLeagueInPlayingState())
            {
                leagueObject.SetActive(false);
                return;
            }

            leagueObject.SetActive(true);

            // Init Player Membership in league team
            int killerLeagueTeamId = -1;
            object customValue;
            killedByPhotonPlayer.CustomProperties.TryGetValue("Team", out customValue);

            if (customValue != null)
            {
                // The stored value is unboxed straight to int, so a team property of any other
                // type throws here.
                killerLeagueTeamId = (int)customValue;
            }

            // Player died in solo match
            if (killerLeagueTeamId == -1)
            {
                leagueObject.SetActive(false);
                return;
            }

            var killerLeagueTeam = SwarmLogic.Balancing.Instance.GetLeagueTeamById(killerLeagueTeamId);
            if (killerLeagueTeam == null)
            {
                leagueObject.SetActive(false);
                return;
            }

            this.teamNameText.text = "Team " + killerLeagueTeam.TeamName;
        }
    }
}
