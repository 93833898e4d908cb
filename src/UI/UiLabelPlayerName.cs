/*
 * Keeps a text label equal to the player's name, updating it on name changes and when the save
 * game loads.
 */
using TinyArmies.Mobile_Heroes;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
public class UiLabelPlayerName : MonoBehaviour
{
    #region FieldNProperties

    [SerializeField]
    private Text textPlayerName;
    #endregion

    #region HandleEvents

    private void OnEnable()
    {
        Player.OnPlayerNameChanged += UpdatePlayerName;

        SaveController.OnSaveGameLoaded += HandleOnSaveGameLoaded;

        // Covers enabling after the save has already loaded, when the load event has already
        // fired.
        if (SaveController.Instance != null && SaveController.Instance.SavegameLoaded)
        {
            HandleOnSaveGameLoaded();
        }

    }
    
    private void OnDisable()
    {
        Player.OnPlayerNameChanged -= UpdatePlayerName;

        SaveController.OnSaveGameLoaded -= HandleOnSaveGameLoaded;
    }
    #endregion

    #region PrivateFunctions

    private void HandleOnSaveGameLoaded()
    {
        UpdatePlayerName(Player.Instance.PlayerName);
    }

    private void UpdatePlayerName(string playerName)
    {
        if (textPlayerName != null)
        {
            textPlayerName.text = playerName;
        }
    }

    #endregion
}
}
