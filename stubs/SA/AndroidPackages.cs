// Stands in for the Android native plug-in's installed-app lookup: the device's apps are not here, so the
// host side lists the installed package names in Installed.
using System.Collections.Generic;
using UnityEngine;

public static class AndroidPackages
{
	public static readonly HashSet<string> Installed = new HashSet<string>();

	static AndroidPackages() { EngineHost.OnReset += Installed.Clear; }

	public static bool IsInstalled(string packageName) { return Installed.Contains(packageName); }
}
