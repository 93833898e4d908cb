using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
    /// <summary>
    /// A player's level with the frame of its prestige level (one frame object per prestige level).
    /// </summary>
    public class UIPrestigeLevel : MonoBehaviour
    {
        [SerializeField]
        private Text levelText;
        [SerializeField]
        private List<GameObject> prestigeFrames = new List<GameObject>();
        [SerializeField]
        private Image facebookAvatarImage;

        /// <summary>isOwnPlayer: the local player's level (else another player's, whose avatar the caller sets).</summary>
        public void SetPrestigeLevel(int prestigeLevel, int playerLevel, bool isOwnPlayer)
        {
            levelText.text = playerLevel.ToString();
            for (int i = 0; i < prestigeFrames.Count; i++)
            {
                prestigeFrames[i].SetActive(i == prestigeLevel);
            }
        }

        /// <summary>Another player's Facebook picture; no avatar for a player without a Facebook id.</summary>
        public void SetOtherPlayerFacebookAvatar(string facebookId)
        {
            facebookAvatarImage.gameObject.SetActive(!string.IsNullOrEmpty(facebookId));
            if (!string.IsNullOrEmpty(facebookId))
                StartCoroutine(Helpers.LoadImage(facebookAvatarImage, "https://graph.facebook.com/" + facebookId + "/picture"));
        }
    }
}
