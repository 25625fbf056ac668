// Stand-in for the Unity engine (UnityEngine): Resources, answering with what the host registered by name.
using System;

namespace UnityEngine {
	public static class Resources {
		public static Object Load(string path) => Engine.resources.TryGetValue(path, out Object o) && o ? o : null;
		public static Object Load(string path, Type systemTypeInstance) {
			Object o = Load(path);
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}
	}
}
