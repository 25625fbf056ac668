using UnityEngine;

namespace IXTADOR.Lanrirex {
	/// <summary>
	/// Marks a chasing object: touching it ends the run (PlayerControl.OnTriggerEnter).
	/// </summary>
	public class ChaseController : MonoBehaviour {
	}
}
