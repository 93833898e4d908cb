/*
 * Confirmation panel shown when leaving a live match. Each time it opens it marks how many
 * treasure chests were collected. Closing it resumes the match, while leaving closes it, cancels
 * the game and flags a repair check at the skill card menu.
 */
using TinyArmies.UI;
using UnityEngine;
using UnityEngine.UI;

public class UILeaveLiveGame : UIFeedbackPanelBase
{
    [SerializeField]
    private Image[] chestsConqueredCheckboxes = null;

    [SerializeField]
    private Sprite chestSlotCollectedSprite = null;

    [SerializeField]
    private Sprite chestSlotEmptySprite = null;

    // OnEnable, to set up the UI every time we open the panel
    protected override void OnEnable()
    {
        base.OnEnable();
        this.SetConqueredChests();
    }

    public override void ActionClose()
    {
        base.ActionClose();

        // Clears the cancel flag and returns input to match mode before the game continues.
        TinyArmies.GameController.Instance.GameCanceled = false;
        TinyArmies.InputController.Instance.IsInMatch = true;
        TinyArmies.UI.GUIController.Instance.ActionContinueGame();
    }

    private void SetConqueredChests()
    {
        int chestsCollected = TreasureChestController.Instance.GetNumberOfChests();

        for (int i = 0; i < this.chestsConqueredCheckboxes.Length; i++)
        {
            if (i > this.chestsConqueredCheckboxes.Length)
            {
                continue;
            }

            // Slots below the chest count get the collected sprite, e.g. 2 chests over 3 slots
            // fill slots 0 and 1 and leave slot 2 empty; a null sprite keeps the current one.
            Sprite sprite = this.GetChestStateImage(i < chestsCollected);
            if (sprite != null)
            {
                this.chestsConqueredCheckboxes[i].sprite = sprite;
            }
        }
    }

    private Sprite GetChestStateImage(bool hasChest)
    {
        return hasChest ? this.chestSlotCollectedSprite : this.chestSlotEmptySprite;
    }

    public void ActionLeaveGame()
    {
        // ActionClose runs first and resumes the match, and CancelGame(true) then ends it.
        this.ActionClose();
        TinyArmies.GameController.Instance.CancelGame(true);
        TinyArmies.UI.MainUIController.Instance.CheckRepairAtSkillCardMenu = true;

        TinyArmies.AnalyticsController.Instance.LogEvent("LeaveMatchWithButton");
    }
}
