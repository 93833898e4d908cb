// Stands in for the anti-cheat plug-in's ObscuredPrefs: ints kept in PlayerPrefs as text encoded with
// CryptoKey, together with the device they were written on and a check over key, value, device and
// CryptoKey. A value whose check fails raises onAlterationDetected (the fallback is returned); one
// written on another device (SystemInfo.deviceUniqueIdentifier) raises onPossibleForeignSavesDetected.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		public static string CryptoKey = "ObscuredPrefs";
		public static event Action onAlterationDetected;
		public static event Action onPossibleForeignSavesDetected;

		static ObscuredPrefs() { EngineHost.OnReset += () => { onAlterationDetected = null; onPossibleForeignSavesDetected = null; }; }

		public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }

		public static void SetInt(string key, int value)
		{
			string device = SystemInfo.deviceUniqueIdentifier;
			PlayerPrefs.SetString(key, Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(value + "\n" + device + "\n" + Check(key, value.ToString(), device)))));
		}

		public static int GetInt(string key, int defaultValue)
		{
			if (!PlayerPrefs.HasKey(key)) return defaultValue;
			string[] parts;
			try { parts = Encoding.UTF8.GetString(Xor(Convert.FromBase64String(PlayerPrefs.GetString(key, "")))).Split('\n'); }
			catch (FormatException) { parts = new string[0]; }
			int value;
			if (parts.Length != 3 || parts[2] != Check(key, parts[0], parts[1]) || !int.TryParse(parts[0], out value))
			{
				if (onAlterationDetected != null) onAlterationDetected();
				return defaultValue;
			}
			if (parts[1] != SystemInfo.deviceUniqueIdentifier && onPossibleForeignSavesDetected != null) onPossibleForeignSavesDetected();
			return value;
		}

		static byte[] Xor(byte[] data)
		{
			byte[] key = Encoding.UTF8.GetBytes(CryptoKey);
			for (int i = 0; i < data.Length; i++) data[i] ^= key[i % key.Length];
			return data;
		}

		static string Check(string key, string value, string device)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key + "\n" + value + "\n" + device + "\n" + CryptoKey)), 0, 8);
		}
	}
}
