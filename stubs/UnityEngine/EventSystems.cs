// Stand-in for the Unity engine's event system (UnityEngine.EventSystems): EventSystem.current, event data and
// ExecuteEvents, which hands an event to the handlers on a GameObject.
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public interface IEventSystemHandler { }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	public class EventSystem : MonoBehaviour {
		/// <summary>The last enabled event system on an active object.</summary>
		public static EventSystem current {
			get {
				EventSystem found = null;
				foreach (EventSystem es in Engine.FindAll(typeof(EventSystem))) if (es.enabled) found = es;
				return found;
			}
		}
	}

	public class BaseEventData {
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public static class ExecuteEvents {
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<ISubmitHandler> submitHandler { get; } = (handler, data) => handler.OnSubmit(data);

		/// <summary>Calls the functor on each handler of type T on the target (behaviours only when active and
		/// enabled); true when there was one.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
			if (target == null) return false;
			var handlers = new List<T>();
			foreach (Component c in target.GetComponents<Component>())
				if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
			foreach (T h in handlers) functor(h, eventData);
			return handlers.Count > 0;
		}
	}
}
