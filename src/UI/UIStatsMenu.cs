/*
 * Share action for the stats menu. A coroutine renders the camera tagged GuiCamera into a
 * screen-sized texture, saves it as a PNG under the persistent data path, and passes the texture
 * to the Android or iOS share dialog.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections;
using I2.Loc;

namespace TinyArmies.UI
{
	public class UIStatsMenu : MonoBehaviour
	{
		public UIStatsMenu()
		{}

		public void ActionShare()
		{
			StartCoroutine (CreateScreenShot ());
		}

		IEnumerator CreateScreenShot()
		{
			GameObject guiCameraGo = GameObject.FindGameObjectWithTag("GuiCamera");
			RenderTexture rt = new RenderTexture (Screen.width, Screen.height, 24);
			Texture2D screenShot = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);

			Camera uiCamera = guiCameraGo.GetComponent<Camera> ();
			uiCamera.targetTexture = rt;
			// The camera renders after waiting for the end of the frame, so the capture follows
			// that frame's drawing.
			yield return new WaitForEndOfFrame ();
			uiCamera.Render ();
			RenderTexture.active = rt;
			// ReadPixels copies from the active render texture, which is why rt is made active
			// first and cleared afterwards.
			screenShot.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
			uiCamera.targetTexture = null;

			RenderTexture.active = null;
			yield return new WaitForEndOfFrame ();
			Destroy (rt);
			byte[] imageBytes = screenShot.EncodeToPNG();
			// Ticks keeps the names unique.
			File.WriteAllBytes (Path.Combine(Application.persistentDataPath, "ScreenShot_" + DateTime.Now.Ticks + ".png"), imageBytes);

			if (Application.platform == RuntimePlatform.Android)
				AndroidSocialGate.StartShareIntent(ScriptLocalization.Get("Stats.Share.Title"),ScriptLocalization.Get("Stats.Share.Desc"),screenShot, string.Empty);

			if (Application.platform == RuntimePlatform.IPhonePlayer)
				SA.Common.Pattern.Singleton<IOSSocialManager>.Instance.ShareMedia(ScriptLocalization.Get("Stats.Share.Desc"), screenShot);
		}
	}
}
