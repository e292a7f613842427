// Stand-in for Unity's Object: the base of everything the engine owns. A destroyed object equals null
// and is false, as in Unity; Destroy takes effect at the end of the frame, Instantiate copies.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int lastInstanceID;

		int instanceID = ++lastInstanceID;
		string objectName = string.Empty;
		internal bool destroyed;

		public string name
		{
			get { return this is Component ? ((Component)this).gameObject.name : objectName; }
			set
			{
				if (this is Component)
				{
					((Component)this).gameObject.name = value;
				}
				else
				{
					objectName = value;
				}
			}
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID()
		{
			return instanceID;
		}

		internal static bool IsAlive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null))
			{
				return !IsAlive(b);
			}
			if (ReferenceEquals(b, null))
			{
				return !IsAlive(a);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
			{
				return false;
			}
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return instanceID;
		}

		public override string ToString()
		{
			return IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsAlive(obj))
			{
				EngineHost.DestroyLater(obj, t);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsAlive(obj))
			{
				EngineHost.DestroyNow(obj);
			}
		}

		public static Object Instantiate(Object original)
		{
			return Prefabs.Clone(original);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Prefabs.Clone(original);
		}

		// Objects of the scene that are active, as Unity finds them; the array has the element type asked.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.AllObjects)
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
			}
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		internal Object CloneAsset()
		{
			// MemberwiseClone is shallow, so a copied asset that is not a GameObject or component
			// shares its arrays, lists and other referenced objects with the original, unlike
			// Unity, whose Instantiate gives the copy its own serialized data.
			Object copy = (Object)MemberwiseClone();
			copy.instanceID = ++lastInstanceID;
			copy.objectName = objectName + "(Clone)";
			return copy;
		}
	}
}
