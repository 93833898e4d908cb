using UnityEngine;

namespace TinyArmies.Mobile_Heroes.Sound
{
	/// <summary>
	/// Plays the game's sounds. The sound device is not rebuilt here: playing a sound logs it.
	/// </summary>
	public class Audio
	{
		public void PlaySound(SoundId id)
		{
			Debug.Log("Sound: " + id);
		}
	}

	/// <summary>Hands out the one Audio service.</summary>
	public static class AudioLocator
	{
		private static readonly Audio audio = new Audio();

		public static Audio GetAudio()
		{
			return audio;
		}
	}

	public enum SoundId
	{
		Swoosh
	}
}
