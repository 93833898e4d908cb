using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// The emoji reaction buttons; shown with a time-out they hide again after ShownSeconds.
	/// </summary>
	public class UIShowEmojiReactionButtons : MonoBehaviour
	{
		public float ShownSeconds = 5f;

		public void Init(bool withTimeOut)
		{
			CancelInvoke("Hide");
			if (withTimeOut)
			{
				Invoke("Hide", ShownSeconds);
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
