using UnityEngine;

/// <summary>
/// The game's own log: informational messages go to the Unity console.
/// </summary>
public static class Log
{
	#region Static Member Functions

	public static void Info(string message)
	{
		Debug.Log(message);
	}

	#endregion //Static Member Functions
}
