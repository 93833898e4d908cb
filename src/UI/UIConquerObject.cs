using System;
using UnityEngine;
using UnityEngine.UI;
using TinyArmies.ConquerObject;

namespace TinyArmies.UI
{
    /// <summary>
    /// A conquer object's own UI: the progress bar while it is being taken and the seconds left
    /// while it cools down.
    /// </summary>
    public class UIConquerObject : MonoBehaviour
    {
        [SerializeField]
        private Image progressImage;
        [SerializeField]
        private Text timeText;

        public void SetGraphicsByState(ConquerState state)
        {
            progressImage.gameObject.SetActive(state == ConquerState.Conquering);
            timeText.gameObject.SetActive(state == ConquerState.CoolDown);
        }

        public void SetConquerProgress(float progress)
        {
            progressImage.fillAmount = progress;
        }

        public void SetTime(float time)
        {
            timeText.text = ((int)Math.Ceiling(time)).ToString();
        }
    }
}
