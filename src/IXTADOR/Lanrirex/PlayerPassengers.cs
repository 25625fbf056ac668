using UnityEngine;

namespace IXTADOR.Lanrirex {
	/// <summary>
	/// The passengers the player carries; PlayerControl looks it up on its own object.
	/// </summary>
	public class PlayerPassengers : MonoBehaviour {
	}
}
