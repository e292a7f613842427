// Part of the stand-in for Unity's engine loop: calls a script's message methods (Awake, Update,
// SendMessage targets...) by name at any access level, as Unity does; an exception in one is logged
// and the loop goes on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		// The most derived methods of that name taking no argument [0] or one argument [1].
		static MethodInfo[] Find(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo[] found;
			if (cache.TryGetValue(key, out found))
			{
				return found;
			}
			found = new MethodInfo[2];
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int count = m.GetParameters().Length;
					if (m.Name == name && count <= 1 && !m.IsGenericMethodDefinition && found[count] == null)
					{
						found[count] = m;
					}
				}
			}
			cache[key] = found;
			return found;
		}

		internal static bool Send(object target, string name, object arg)
		{
			object result;
			return Send(target, name, arg, out result);
		}

		// Returns whether the target has such a method; a one-argument method is preferred when an
		// argument is given.
		internal static bool Send(object target, string name, object arg, out object result)
		{
			result = null;
			MethodInfo[] found = Find(target.GetType(), name);
			int count = (arg != null && found[1] != null) || found[0] == null ? 1 : 0;
			MethodInfo m = found[count];
			if (m == null)
			{
				return false;
			}
			try
			{
				result = m.Invoke(target, count == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
			}
			catch (ArgumentException e)
			{
				Debug.LogError(name + ": " + e.Message);
			}
			return true;
		}
	}
}
