// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;

namespace UnityEngine {
	public class Component : Object {
		[NonSerialized] internal GameObject m_GameObject;
		// message state kept by the Engine
		[NonSerialized] internal bool m_Awoken, m_Enabled, m_Started;   // m_Enabled: OnEnable sent, OnDisable not yet
		[NonSerialized] internal Engine.Messages m_Messages;

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject.transform;
		public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
		/// <summary>
		/// Unity reports an error when the tag is not defined in the project; here any string is
		/// just compared.
		/// </summary>
		public bool CompareTag(string t) => m_GameObject.tag == t;

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

		/// <summary>Whether it would take part in messages now: enabled (for a Behaviour) on an active object.</summary>
		internal virtual bool IsSelfEnabled => true;
	}

	public class Behaviour : Component {
		[SerializeField] bool m_IsEnabled = true;
		public bool enabled {
			get => m_IsEnabled;
			set { if (m_IsEnabled == value) return; m_IsEnabled = value; Engine.RefreshComponent(this); }
		}
		public bool isActiveAndEnabled => m_Enabled;
		internal override bool IsSelfEnabled => m_IsEnabled;
	}

	public class MonoBehaviour : Behaviour {
		/// <summary>Runs the routine until its first yield now, then on as its yields ask.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_Destroyed || !gameObject.activeInHierarchy) {
				Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Engine.coroutines.Add(co);
			co.Advance();
			return co;
		}
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value) {
			var m = Engine.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			Coroutine co = StartCoroutine(routine);
			if (co != null) co.methodName = methodName;
			return co;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
		public void StopCoroutine(IEnumerator routine) {
			foreach (Coroutine co in Engine.coroutines) if (co.owner == this && co.root == routine) co.Stop();
		}
		public void StopCoroutine(string methodName) {
			foreach (Coroutine co in Engine.coroutines) if (co.owner == this && co.methodName == methodName) co.Stop();
		}
		public void StopAllCoroutines() {
			foreach (Coroutine co in Engine.coroutines) if (co.owner == this) co.Stop();
		}
	}
}
