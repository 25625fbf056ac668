// Stand-in for the Unity engine's Android bridge (UnityEngine.AndroidJavaObject and friends): off an Android
// device there is no Java VM, so making a Java object or class throws, as Unity's do outside Android.
using System;

namespace UnityEngine {
	public class AndroidJavaObject {
		public AndroidJavaObject(string className, params object[] args) => throw NoJava(className);

		internal static Exception NoJava(string what) =>
			new Exception("JNI: Java is only reachable on an Android device (" + what + ")");

		public void Call(string methodName, params object[] args) => throw NoJava(methodName);
		public T Call<T>(string methodName, params object[] args) => throw NoJava(methodName);
		public T GetStatic<T>(string fieldName) => throw NoJava(fieldName);
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) { }
	}

	/// <summary>A C# object that implements a Java interface; the Java side calls its methods by name.</summary>
	public class AndroidJavaProxy {
		public AndroidJavaProxy(string javaInterface) { }
	}
}
