// Stand-in for Unity's GameObject: a named node of the scene holding a Transform and components.
// Activating one wakes its components (Awake, OnEnable); messages go to its MonoBehaviours.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		// A template standing for a prefab asset: kept out of the scene, only copied by Instantiate.
		internal bool isAsset;
		internal bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			tag = "Untagged";
			Attach(new Transform());
			EngineHost.roots.Add(transform);
		}

		public Transform transform { get; internal set; }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; }
		public int layer { get; set; }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = transform.parent;
				return active && (ReferenceEquals(parent, null) ? !isAsset : parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (active == value)
			{
				return;
			}
			bool before = activeInHierarchy;
			active = value;
			if (before != activeInHierarchy)
			{
				EngineHost.ActiveChanged(this, !before);
			}
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (c is Transform)
			{
				transform = (Transform)c;
			}
			if (c is MonoBehaviour)
			{
				EngineHost.behaviours.Add((MonoBehaviour)c);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// As Unity does: required components first, the inspector's part (Prefabs.FillBlanks), then
		// Awake and OnEnable when the object is active.
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				return transform is RectTransform ? transform : new RectTransform().Replace(transform);
			}
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (CustomAttributeData a in t.GetCustomAttributesData())
				{
					if (a.AttributeType != typeof(RequireComponent))
					{
						continue;
					}
					foreach (CustomAttributeTypedArgument arg in a.ConstructorArguments)
					{
						if (arg.Value is Type && GetComponent((Type)arg.Value) == null)
						{
							AddComponent((Type)arg.Value);
						}
					}
				}
			}
			// An abstract type, or one that is not a Component, throws here, where Unity logs an
			// error and returns null.
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Prefabs.FillBlanks(c);
			if (c is MonoBehaviour && activeInHierarchy)
			{
				EngineHost.Wake((MonoBehaviour)c);
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			Collect(found, false, false);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			if (includeInactive || activeInHierarchy)
			{
				Collect(found, true, includeInactive);
			}
			return found.ToArray();
		}

		internal T GetComponentInParent<T>()
		{
			for (Transform t = transform; !ReferenceEquals(t, null); t = t.parent)
			{
				if (t.gameObject.activeInHierarchy)
				{
					T found = t.gameObject.GetComponent<T>();
					if (found != null)
					{
						return found;
					}
				}
			}
			return default(T);
		}

		void Collect<T>(List<T> found, bool children, bool includeInactive)
		{
			foreach (Component c in components)
			{
				if (c is T)
				{
					found.Add((T)(object)c);
				}
			}
			if (children)
			{
				foreach (Transform child in transform.children)
				{
					if (includeInactive || child.gameObject.active)
					{
						child.gameObject.Collect(found, true, includeInactive);
					}
				}
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		// Calls the method of that name on every MonoBehaviour here, enabled or not; inactive objects
		// get no messages.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					if (c is MonoBehaviour && !c.destroyed && Messages.Send(c, methodName, value))
					{
						received = true;
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>())
			{
				if (!mb.destroyed && Messages.Send(mb, methodName, parameter))
				{
					received = true;
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}
	}
}
