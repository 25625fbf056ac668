// Stand-in for the Unity engine's events (UnityEngine.Events): UnityEvent with listeners kept in a serialized
// list, so a copied object's event calls the copy's listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent {
		[SerializeField] List<UnityAction> m_Calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => m_Calls.Add(call);
		public void Invoke() { foreach (UnityAction call in m_Calls.ToArray()) call(); }
	}
}
