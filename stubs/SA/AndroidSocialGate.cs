// Stands in for the Android native plug-in's share intent (AndroidSocialGate): the device's share sheet
// is not here, so what was shared is kept in Shared and logged.
using System.Collections.Generic;
using UnityEngine;

public static class AndroidSocialGate
{
	public static readonly List<(string caption, string message, Texture2D image, string packageName)> Shared = new List<(string, string, Texture2D, string)>();

	static AndroidSocialGate() { EngineHost.OnReset += Shared.Clear; }

	public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern)
	{
		Shared.Add((caption, message, texture, packageNamePattern));
		Debug.Log("Android share: " + caption + " / " + message + " / image " + texture.width + "x" + texture.height);
	}

	/// <summary>A text share; an empty package name lets the user choose the app.</summary>
	public static void StartShareIntent(string caption, string message, string packageNamePattern)
	{
		Shared.Add((caption, message, null, packageNamePattern));
		Debug.Log("Android share: " + caption + " / " + message + " / to " + (packageNamePattern == "" ? "any app" : packageNamePattern));
	}
}
