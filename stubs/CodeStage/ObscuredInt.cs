// Stands in for the anti-cheat plug-in's ObscuredInt: an int kept in memory only XORed with a random
// key, beside a plain decoy copy; a memory editor finds and changes the decoy, and reading the value
// then reports the alteration to a running ObscuredCheatingDetector.
using CodeStage.AntiCheat.Detectors;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		static readonly System.Random Keys = new System.Random();
		int cryptoKey, hiddenValue, fakeValue;

		ObscuredInt(int value)
		{
			cryptoKey = Keys.Next();
			hiddenValue = value ^ cryptoKey;
			fakeValue = value;
		}

		int Decrypt()
		{
			int value = hiddenValue ^ cryptoKey;
			if (fakeValue != value) ObscuredCheatingDetector.Report();
			return value;
		}

		public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
		public static implicit operator int(ObscuredInt value) { return value.Decrypt(); }
		public static ObscuredInt operator ++(ObscuredInt value) { return value.Decrypt() + 1; }
		public override string ToString() { return Decrypt().ToString(); }
	}
}
