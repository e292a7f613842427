// Part of the stand-in for Unity's serialization, as there are no scene or prefab files:
// - FillBlanks plays the inspector's part when a component is added. A null serialized field gets
//   what Unity's loader would never leave null (empty string, array, list; a [Serializable] object),
//   and a field of a GameObject or component type gets a blank object named after the field: engine
//   types as an active child, the game's own scripts as a template outside the scene, as a prefab
//   asset would be (Instantiate makes live copies of it).
// - Clone is Instantiate: the whole hierarchy copied, serialized fields copied (every field of the
//   engine's own types), references into the copied hierarchy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Prefabs
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		// How deep blanks inside blanks go.
		const int MaxDepth = 5;
		static readonly Dictionary<Type, List<FieldInfo>> serializedFields = new Dictionary<Type, List<FieldInfo>>();
		static readonly List<Component> filling = new List<Component>();
		static bool cloning;

		static bool IsEngineType(Type t)
		{
			return t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
		}

		// The engine bases whose own state is not serialized data.
		static bool IsCoreBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
		}

		static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray || IsList(t))
			{
				Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				return (!t.IsArray || t.GetArrayRank() == 1) && !element.IsArray && !IsList(element) && IsSerializable(element);
			}
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType)
			{
				return false;
			}
			return IsEngineType(t) || (t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System")));
		}

		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType);
		}

		// Public or [SerializeField] fields, not static, readonly or [NonSerialized], of a type Unity saves.
		static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> fields;
			if (serializedFields.TryGetValue(type, out fields))
			{
				return fields;
			}
			fields = new List<FieldInfo>();
			for (Type t = type; t != null && !IsCoreBase(t) && !typeof(Transform).IsAssignableFrom(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (IsSerialized(f))
					{
						fields.Add(f);
					}
				}
			}
			serializedFields[type] = fields;
			return fields;
		}

		internal static void FillBlanks(Component c)
		{
			if (cloning || filling.Count >= MaxDepth)
			{
				return;
			}
			filling.Add(c);
			try
			{
				FillFields(c, c.gameObject);
			}
			finally
			{
				filling.RemoveAt(filling.Count - 1);
			}
		}

		static void FillFields(object target, GameObject owner)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) == null)
				{
					object blank = Blank(f.FieldType, f.Name, owner);
					if (blank != null)
					{
						f.SetValue(target, blank);
					}
				}
			}
		}

		static object Blank(Type type, string name, GameObject owner)
		{
			if (type == typeof(string))
			{
				return string.Empty;
			}
			if (type.IsArray)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (IsList(type))
			{
				return Activator.CreateInstance(type);
			}
			if (type == typeof(GameObject))
			{
				return Child(name, owner, type);
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || IsCoreBase(type))
				{
					return null;
				}
				if (IsEngineType(type))
				{
					GameObject child = Child(name, owner, type);
					return type == typeof(Transform) ? child.transform : child.AddComponent(type);
				}
				Component template = filling.Find(c => c != null && c.GetType() == type && c.gameObject.isAsset);
				if (template != null)
				{
					return template;
				}
				GameObject go = EngineHost.NewPrefab(name);
				if (owner.transform is RectTransform)
				{
					go.AddComponent(typeof(RectTransform));
				}
				return go.AddComponent(type);
			}
			if (typeof(Object).IsAssignableFrom(type) || type.IsValueType)
			{
				return null;
			}
			if (IsEngineType(type))
			{
				return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
			}
			if (filling.Count >= MaxDepth)
			{
				return null;
			}
			object plain = New(type);
			filling.Add(null);
			try
			{
				FillFields(plain, owner);
			}
			finally
			{
				filling.RemoveAt(filling.Count - 1);
			}
			return plain;
		}

		// A blank child, with a RectTransform under a RectTransform or for a UI component.
		static GameObject Child(string name, GameObject owner, Type type)
		{
			GameObject child = new GameObject(name);
			if (owner.transform is RectTransform || type.Namespace == "UnityEngine.UI")
			{
				child.AddComponent(typeof(RectTransform));
			}
			child.transform.SetParent(owner.transform, false);
			return child;
		}

		static object New(Type type)
		{
			return type.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true)
				: RuntimeHelpers.GetUninitializedObject(type);
		}

		internal static Object Clone(Object original)
		{
			if (!Object.IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			if (source == null)
			{
				return original.CloneAsset();
			}
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy;
			cloning = true;
			try
			{
				copy = CopyTree(source, null, copies);
				foreach (KeyValuePair<Object, Object> pair in copies)
				{
					if (pair.Key is Component && !(pair.Key is Transform))
					{
						CopyFields(pair.Key, pair.Value, copies);
					}
				}
			}
			finally
			{
				cloning = false;
			}
			copy.name = source.name + "(Clone)";
			copy.transform.position = source.transform.position;
			copy.transform.rotation = source.transform.rotation;
			// Built inactive, so that Awake and OnEnable come once everything is in place.
			copy.active = source.active;
			if (copy.activeInHierarchy)
			{
				EngineHost.ActiveChanged(copy, true);
			}
			return copies[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> copies)
		{
			GameObject copy = new GameObject(source.name);
			copy.active = parent != null && source.active;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.hideFlags = source.hideFlags;
			if (source.transform is RectTransform)
			{
				copy.AddComponent(typeof(RectTransform));
			}
			copy.transform.CopyFrom(source.transform);
			if (parent != null)
			{
				copy.transform.SetParent(parent, false);
			}
			copies[source] = copy;
			copies[source.transform] = copy.transform;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
				{
					Component n = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.Attach(n);
					copies[c] = n;
				}
			}
			foreach (Transform child in source.transform.children)
			{
				CopyTree(child.gameObject, copy.transform, copies);
			}
			return copy;
		}

		static void CopyFields(object source, object copy, Dictionary<Object, Object> copies)
		{
			if (source is Behaviour)
			{
				((Behaviour)copy).isEnabled = ((Behaviour)source).isEnabled;
			}
			for (Type t = source.GetType(); !IsCoreBase(t); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (!engine && !IsSerialized(f))
					{
						continue;
					}
					object value = f.GetValue(source);
					object copied;
					if (CopyValue(value, copies, 0, out copied))
					{
						f.SetValue(copy, copied);
					}
					else if (!engine && f.GetValue(copy) == null)
					{
						// An engine object in a script's field (a curve, an event) is shared.
						f.SetValue(copy, value);
					}
				}
			}
		}

		// The copy of a field's value: references into the copied hierarchy go to the copies, arrays,
		// lists and [Serializable] objects are copied; other objects (events, dictionaries) are not
		// copied, the new component keeps its own.
		static bool CopyValue(object value, Dictionary<Object, Object> copies, int depth, out object result)
		{
			result = value;
			if (value == null || value is string || value.GetType().IsValueType)
			{
				return true;
			}
			if (value is Object)
			{
				Object copy;
				if (copies.TryGetValue((Object)value, out copy))
				{
					result = copy;
				}
				return true;
			}
			Type type = value.GetType();
			if (depth > MaxDepth)
			{
				return false;
			}
			if (value is Array && type.GetArrayRank() == 1)
			{
				Array source = (Array)value;
				Array array = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object element;
					if (CopyValue(source.GetValue(i), copies, depth + 1, out element))
					{
						array.SetValue(element, i);
					}
				}
				result = array;
				return true;
			}
			if (IsList(type))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					object element;
					if (CopyValue(item, copies, depth + 1, out element))
					{
						list.Add(element);
					}
				}
				result = list;
				return true;
			}
			if (!IsEngineType(type) && IsSerializable(type))
			{
				result = New(type);
				foreach (FieldInfo f in SerializedFields(type))
				{
					object element;
					if (CopyValue(f.GetValue(value), copies, depth + 1, out element))
					{
						f.SetValue(result, element);
					}
				}
				return true;
			}
			return false;
		}
	}
}
