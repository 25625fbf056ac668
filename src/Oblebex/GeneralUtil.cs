using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Oblebex
{
	public static class GeneralUtil
	{
		/// <summary>
		/// A coroutine that runs the action once the given (scaled) time has passed.
		/// </summary>
		public static IEnumerator ExecuteActionAfterTime(float seconds, Action action)
		{
			yield return new WaitForSeconds(seconds);
			if (action != null)
				action();
		}

		/// <summary>
		/// Copies each enabled behaviour of one object whose type is not blacklisted onto the other
		/// (adding it there if missing) together with its serialized field values, and enables it.
		/// </summary>
		public static void CopyAllActiveMonoBehaviors(GameObject from, GameObject to, List<Type> blacklist)
		{
			foreach (Behaviour source in from.GetComponents<Behaviour>())
			{
				Type type = source.GetType();
				if (!source.enabled || (blacklist != null && blacklist.Contains(type)))
					continue;

				Component target = to.GetComponent(type);
				if (target == null)
					target = to.AddComponent(type);

				for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
						if (serialized && !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false))
							field.SetValue(target, field.GetValue(source));
					}
				}
				((Behaviour)target).enabled = true;
			}
		}

		/// <summary>
		/// The items as "[a, b, c]", or "null".
		/// </summary>
		public static string ToPrettyString<T>(T[] items)
		{
			if (items == null)
				return "null";
			return "[" + string.Join(", ", items) + "]";
		}
	}
}
