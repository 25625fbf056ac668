using UnityEngine;
using Oblebex;
using IXTADOR.Core;
using IXTADOR.Core.Data;

/// <summary>
/// Sets up Flurry with tokens for iOS and Android
/// </summary>
public class EBFlurryInit : MonoBehaviour
{
	#region TOKENS 

	private const string FLURRY_IOS_KEY = "YOUR_FLURRY_IOS_API_KEY";
	private const string FLURRY_ANDROID_KEY = "YOUR_FLURRY_ANDROID_API_KEY";

	#endregion TOKENS

	/// <summary>
	/// Initialize must come before any LogEvent call.
	/// </summary>
	private void Start ()
	{
		MULFlurry.Initialize (FLURRY_IOS_KEY, FLURRY_ANDROID_KEY);
		// Sent on every launch to confirm events reach Flurry.
		MULFlurry.LogEvent("Test");
	}
}
