/*
 * Slides a UI frame between a shown and a hidden anchored position on X and/or Y with DOTween,
 * swaps the toggle button's sprite and broadcasts visibility through static events.
 * ActionMoveInOut starts a 0.85 s tween, and IsVisible changes only when that tween completes, in
 * SetIsVisible or SetIsInVisible. While the frame is hidden, an Invoke loop can shake the button
 * image every ShakeRepeatTime seconds; opening the frame cancels the loop and hiding it starts it
 * again. Frames flagged as high-score or mission panels also raise those panel events and close
 * when the dark score background is tapped.
 */
using DG.Tweening;
using TinyArmies.Mobile_Heroes.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
	public class UITweenFrame : MonoBehaviour
	{
		#region Delegates

		public delegate void OnUITweenFrameVisibilityChangedHandler(bool isVisible);
		public delegate void OnHighScoreVisibilityChangedHandler(bool isVisible);
		public delegate void OnMissionVisibilityChangedHandler(bool isVisible);

		#endregion

		#region Events

		/// <summary>
		/// These events are static, so every subscriber hears every UITweenFrame instance, with no
		/// sender passed along.
		/// </summary>
		public static event OnUITweenFrameVisibilityChangedHandler OnUITweenFrameVisibilityChanged;
		public static event OnHighScoreVisibilityChangedHandler OnHighScoreVisibilityChanged;
		public static event OnMissionVisibilityChangedHandler OnMissionVisibilityChanged;



		#endregion

		#region FieldNPropertys

		/// <summary>
		/// Changed only by the tween completion callbacks, Reset and SetIsInVisible, so a second
		/// tap during a running tween still sees the old value.
		/// </summary>
		public bool IsVisible;

		/// <summary>
		/// Frames marked as connected raise the high-score or mission event with true before
		/// sliding in and with false after sliding out, and they close on a dark-background tap.
		/// </summary>
		[SerializeField]
		private bool isConnectedToHighScorePanel;

		[SerializeField]
		private bool isConnectedToMissionPanel;

		[SerializeField]
		private Ease easeType = Ease.InOutBack;

		[SerializeField]
		private Image inOutImage;

		[SerializeField]
		private Sprite spriteButtonOut;

		[SerializeField]
		private Sprite spriteButtonIn;

		[SerializeField]
		private RectTransform rectTransform;

		[SerializeField]
		private bool HasShake;

		[SerializeField]
		private float ShakeDuration = 0.5f;

		[SerializeField]
		private float ShakeStrength = 15f;

		/// <summary>
		/// Used both as the delay before the first shake and as the gap between shakes.
		/// </summary>
		[SerializeField]
		private float ShakeRepeatTime = 10;

		[SerializeField]
		private bool AutoIn = false;

		[SerializeField]
		private float autoInTime = 4;

		/// <summary>
		/// MoveX and MoveY may both be set; each axis then runs its own tween with its own
		/// completion callback.
		/// </summary>
		[SerializeField]
		private bool MoveX;
		[SerializeField]
		private float XVisible;
		[SerializeField]
		private float xInvisible;

		[SerializeField]
		private bool MoveY;
		[SerializeField]
		private float yVisible;
		[SerializeField]
		private float yInvisible;
		#endregion


		#region PublicFunctions

		public void ActionMoveInOut()
		{
			if (!IsVisible)
			{
				if (isConnectedToMissionPanel)
				{
					if (OnMissionVisibilityChanged != null)
					{
						OnMissionVisibilityChanged(true);
					}
				}
				if (isConnectedToHighScorePanel)
				{
					if (OnHighScoreVisibilityChanged != null)
					{
						OnHighScoreVisibilityChanged(true);
					}
				}
				MoveVisible();
			}
			else
			{
				MoveInvisible();
			}
		}

		/// <summary>
		/// Snaps straight to the hidden position with no tween and raises no events.
		/// </summary>
		public void Reset()
		{
			IsVisible = false;

			if (inOutImage != null)
			{
				inOutImage.sprite = spriteButtonOut;
			}

			// The position is read once, so when both axes are set the Y write keeps the X change
			// made just before it.
			var position = rectTransform.anchoredPosition;
			if (MoveX)
			{
				position.x = xInvisible;
				rectTransform.anchoredPosition = position;
			}

			if (MoveY)
			{
				position.y = yInvisible;
				rectTransform.anchoredPosition = position;
			}
		}

		public void SetIsInVisible()
		{
			IsVisible = false;
			if (inOutImage != null) inOutImage.sprite = spriteButtonOut;

			if (OnUITweenFrameVisibilityChanged != null)
			{
				OnUITweenFrameVisibilityChanged(IsVisible);
			}

			if (isConnectedToHighScorePanel)
			{
				if (OnHighScoreVisibilityChanged != null)
				{
					OnHighScoreVisibilityChanged(false);
				}
			}

			if (isConnectedToMissionPanel)
			{
				if (OnMissionVisibilityChanged != null)
				{
					OnMissionVisibilityChanged(false);
				}
			}
		}

		#endregion

		#region PrivateFunctions

		void OnEnable()
		{
			ResetChatButton();
			UIScoreDarkBackground.OnScoreDarkBackgroundTapped += HandleOnScoreDarkBackgroundTapped;

			// The tap subscription above is made before this return, so frames opened during the
			// tutorial can still be closed; only the shake is skipped.
			if (TinyArmies.Tutorial.TutorialController.Instance.IsInTutorial)
			{
				return;
			}

		    if (HasShake)
		    {
		        Invoke("Shake", ShakeRepeatTime);
		    }
		}

		void OnDisable()
		{
			UIScoreDarkBackground.OnScoreDarkBackgroundTapped -= HandleOnScoreDarkBackgroundTapped;

			// Only X-moving frames are snapped back and report themselves hidden when disabled.
			if (MoveX)
			{
				rectTransform.anchoredPosition = new Vector2(xInvisible, rectTransform.anchoredPosition.y);
				SetIsInVisible();
			}
		}

		void HandleOnScoreDarkBackgroundTapped()
		{
			if (isConnectedToHighScorePanel || isConnectedToMissionPanel)
			{
				MoveInvisible();
			}
		}

		private void ResetChatButton()
		{
			CancelInvoke("Shake");
			if (inOutImage == null)
				return;

			// Kills any running shake rotation before zeroing the angle; otherwise the tween would
			// keep overwriting it.
			inOutImage.transform.DOKill();
			inOutImage.transform.localEulerAngles = Vector3.zero;
		}

		private void MoveVisible()
		{
			CancelInvoke("Shake");
			if (MoveX)
			{
				// The true argument makes DOTween snap the position to whole values during the
				// tween.
				rectTransform.DOAnchorPosX(XVisible, 0.85f, true).SetEase(easeType).OnComplete(SetIsVisible);
			}
			if (MoveY)
			{
				rectTransform.DOAnchorPosY(yVisible, 0.85f, true).SetEase(easeType).OnComplete(SetIsVisible);
			}
			PlaySwooshSound();
		}

		private void MoveInvisible()
		{
			CancelInvoke("Shake");
			if (HasShake && !TinyArmies.Tutorial.TutorialController.Instance.IsInTutorial)
			{
				Invoke("Shake", ShakeRepeatTime);
			}
			if (MoveX)
			{
				rectTransform.DOAnchorPosX(xInvisible, 0.85f, true).SetEase(easeType).OnComplete(SetIsInVisible);
			}
			if (MoveY)
			{
				rectTransform.DOAnchorPosY(yInvisible, 0.85f, true).SetEase(easeType).OnComplete(SetIsInVisible);
			}
			PlaySwooshSound();
		}

		private void SetIsVisible()
		{
			IsVisible = true;
			if (inOutImage != null)
			{
				inOutImage.sprite = spriteButtonIn;
			}
						
			if (OnUITweenFrameVisibilityChanged != null)
			{
				OnUITweenFrameVisibilityChanged(IsVisible);
			}
		}

		/// <summary>
		/// Reschedules itself, so the shake repeats until CancelInvoke("Shake") runs; these calls
		/// find the method by its string name, so renaming it breaks the loop.
		/// </summary>
		private void Shake()
		{
			inOutImage.transform.DOShakeRotation(ShakeDuration, ShakeStrength, 10, 90);
			Invoke("Shake", ShakeRepeatTime);
		}

        private void PlaySwooshSound()
        {
            Audio audio = AudioLocator.GetAudio();
            audio.PlaySound(SoundId.Swoosh);
        }

		#endregion
	}
}
