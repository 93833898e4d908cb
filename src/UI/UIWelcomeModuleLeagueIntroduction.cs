/*
 * Marks the league introduction as seen on close and opens the league screen.
 */
namespace TinyArmies.UI
{
    public class UIWelcomeModuleLeagueIntroduction : UIWelcomeModule
    {
        public override void ActionClose()
        {
            base.ActionClose();

            LeagueController.IsPlayerIntroducedToLeague = true;
            MainUIController.Instance.OpenLeague();
        }
    }
}
