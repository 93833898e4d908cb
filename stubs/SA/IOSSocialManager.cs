// Stands in for the iOS native plug-in's social share (IOSSocialManager): the device's share sheet is
// not here, so what was shared is kept in Shared and logged.
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class IOSSocialManager : Singleton<IOSSocialManager>
{
	public readonly List<(string text, Texture2D image)> Shared = new List<(string, Texture2D)>();

	public void ShareMedia(string text, Texture2D texture)
	{
		Shared.Add((text, texture));
		Debug.Log("iOS share: " + text + " / image " + texture.width + "x" + texture.height);
	}
}
