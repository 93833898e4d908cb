/*
 * When the welcome pages close, the league result is marked as notified and the configured results
 * URL opens in the web viewer.
 */
using TinyArmies.Mobile_Heroes;
using TinyArmies.SwarmLogic;
using UnityEngine;

namespace TinyArmies.UI
{
    public class UIWelcomeModuleLeagueResultsKnown : UIWelcomeModule
    {
        public override void ActionClose()
        {
            base.ActionClose();

            LeagueController.IsPlayerNotifiedAboutLeagueResult = true;
            MainUIController.Instance.OpenWebviewer(Balancing.Instance.LeagueResultUrl);
        }
    }
}
