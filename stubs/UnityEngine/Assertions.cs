// Stands in for the Unity engine's UnityEngine.Assertions namespace.
namespace UnityEngine.Assertions
{
	/// <summary>Nothing of it is called; the type lets the game's `using UnityEngine.Assertions` bind.</summary>
	public static class Assert { }
}
