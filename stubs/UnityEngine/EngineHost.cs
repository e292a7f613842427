// Part of the stand-in for Unity: the engine loop, for the start program and the tests. It holds the
// one scene, runs frames (Start, Update, coroutines, LateUpdate, end of frame, destroys), advances
// game time only as frames run, and passes on the input the start program gives it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		const float FrameTime = 1f / 30f;
		// A long wait is run in at most this many frames, in longer steps.
		const int MaxFramesPerRun = 2000;

		internal static readonly List<Transform> roots = new List<Transform>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		static DateTime clockAtReset = DateTime.UtcNow;
		internal static int frame;

		// The UTC wall clock at Reset (or, when later, the clock the save folder's last run left) plus the
		// game time run since.
		public static DateTime Now
		{
			get { return clockAtReset.AddSeconds(Time.now); }
		}

		// Where the clock is left at the end of each run of frames, in the save folder.
		static string ClockPath
		{
			get { return System.IO.Path.Combine(Application.persistentDataPath, "clock.txt"); }
		}

		// Every object of the scene, active or not, parents before children (prefab templates excluded).
		public static IEnumerable<GameObject> AllObjects
		{
			get
			{
				List<GameObject> all = new List<GameObject>();
				foreach (Transform root in roots)
				{
					if (!root.gameObject.isAsset)
					{
						AddTree(root, all);
					}
				}
				return all;
			}
		}

		static void AddTree(Transform t, List<GameObject> all)
		{
			all.Add(t.gameObject);
			foreach (Transform child in t.children)
			{
				AddTree(child, all);
			}
		}

		// An object standing for a prefab asset: outside the scene (no messages), copied by Instantiate.
		public static GameObject NewPrefab(string name)
		{
			GameObject prefab = new GameObject(name);
			prefab.isAsset = true;
			return prefab;
		}

		// As Unity's domain reload before play: the scripts' static fields get their first values again
		// (their static initializers run anew), so a scene loaded again in the same process (the
		// tests) starts as in a new one.
		public static void ReloadStatics(System.Reflection.Assembly scripts)
		{
			const System.Reflection.BindingFlags statics = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
			foreach (Type type in scripts.GetTypes())
			{
				if (type.ContainsGenericParameters)
				{
					continue;
				}
				foreach (System.Reflection.FieldInfo field in type.GetFields(statics))
				{
					if (!field.IsLiteral && !field.IsInitOnly)
					{
						field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
					}
				}
				if (type.TypeInitializer != null)
				{
					Rerun(type.TypeInitializer);
				}
			}
		}

		static Dictionary<short, System.Reflection.Emit.OpCode> opCodes;

		// Runs a static constructor again: its IL copied into a dynamic method.
		static void Rerun(System.Reflection.ConstructorInfo cctor)
		{
			if (opCodes == null)
			{
				opCodes = new Dictionary<short, System.Reflection.Emit.OpCode>();
				foreach (System.Reflection.FieldInfo f in typeof(System.Reflection.Emit.OpCodes).GetFields())
				{
					System.Reflection.Emit.OpCode op = (System.Reflection.Emit.OpCode)f.GetValue(null);
					opCodes[op.Value] = op;
				}
			}
			System.Reflection.MethodBody body = cctor.GetMethodBody();
			if (body.ExceptionHandlingClauses.Count > 0)
			{
				return;
			}
			System.Reflection.Module module = cctor.Module;
			byte[] code = body.GetILAsByteArray();
			var method = new System.Reflection.Emit.DynamicMethod("reload", null, Type.EmptyTypes, cctor.DeclaringType, true);
			System.Reflection.Emit.ILGenerator il = method.GetILGenerator();
			foreach (System.Reflection.LocalVariableInfo local in body.LocalVariables)
			{
				il.DeclareLocal(local.LocalType);
			}
			var labels = new Dictionary<int, System.Reflection.Emit.Label>();
			Func<int, System.Reflection.Emit.Label> label = at =>
			{
				if (!labels.ContainsKey(at)) labels[at] = il.DefineLabel();
				return labels[at];
			};
			// First pass: the branch targets; second pass: the instructions.
			for (int pass = 0; pass < 2; pass++)
			{
				for (int i = 0; i < code.Length;)
				{
					if (pass == 1 && labels.ContainsKey(i)) il.MarkLabel(labels[i]);
					short value = code[i] == 0xFE ? (short)(0xFE00 | code[i + 1]) : code[i];
					i += code[i] == 0xFE ? 2 : 1;
					System.Reflection.Emit.OpCode op = opCodes[value];
					switch (op.OperandType)
					{
						case System.Reflection.Emit.OperandType.InlineNone:
							if (pass == 1) il.Emit(op);
							break;
						case System.Reflection.Emit.OperandType.ShortInlineBrTarget:
							int near = i + 1 + (sbyte)code[i];
							if (pass == 0) label(near); else il.Emit(op, label(near));
							i += 1;
							break;
						case System.Reflection.Emit.OperandType.InlineBrTarget:
							int far = i + 4 + BitConverter.ToInt32(code, i);
							if (pass == 0) label(far); else il.Emit(op, label(far));
							i += 4;
							break;
						case System.Reflection.Emit.OperandType.InlineSwitch:
							int count = BitConverter.ToInt32(code, i);
							int end = i + 4 + 4 * count;
							var targets = new System.Reflection.Emit.Label[count];
							for (int k = 0; k < count; k++) targets[k] = label(end + BitConverter.ToInt32(code, i + 4 + 4 * k));
							if (pass == 1) il.Emit(op, targets);
							i = end;
							break;
						case System.Reflection.Emit.OperandType.ShortInlineI:
						case System.Reflection.Emit.OperandType.ShortInlineVar:
							if (pass == 1) il.Emit(op, code[i]);
							i += 1;
							break;
						case System.Reflection.Emit.OperandType.InlineVar:
							if (pass == 1) il.Emit(op, BitConverter.ToInt16(code, i));
							i += 2;
							break;
						case System.Reflection.Emit.OperandType.InlineI:
							if (pass == 1) il.Emit(op, BitConverter.ToInt32(code, i));
							i += 4;
							break;
						case System.Reflection.Emit.OperandType.InlineI8:
							if (pass == 1) il.Emit(op, BitConverter.ToInt64(code, i));
							i += 8;
							break;
						case System.Reflection.Emit.OperandType.ShortInlineR:
							if (pass == 1) il.Emit(op, BitConverter.ToSingle(code, i));
							i += 4;
							break;
						case System.Reflection.Emit.OperandType.InlineR:
							if (pass == 1) il.Emit(op, BitConverter.ToDouble(code, i));
							i += 8;
							break;
						default:
							int token = BitConverter.ToInt32(code, i);
							i += 4;
							if (pass == 0) break;
							if (op.OperandType == System.Reflection.Emit.OperandType.InlineString)
							{
								il.Emit(op, module.ResolveString(token));
								break;
							}
							System.Reflection.MemberInfo member = module.ResolveMember(token);
							if (member is System.Reflection.FieldInfo) il.Emit(op, (System.Reflection.FieldInfo)member);
							else if (member is System.Reflection.ConstructorInfo) il.Emit(op, (System.Reflection.ConstructorInfo)member);
							else if (member is System.Reflection.MethodInfo) il.Emit(op, (System.Reflection.MethodInfo)member);
							else il.Emit(op, (Type)member);
							break;
					}
				}
			}
			method.Invoke(null, null);
		}

		// An empty scene at time 0; objects of the old scene count as destroyed.
		public static void Reset()
		{
			QuitRequested = false;
			foreach (Transform root in roots)
			{
				MarkDestroyed(root);
			}
			roots.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			Camera.all.Clear();
			Collider.all.Clear();
			Animation.playing.Clear();
			WWW.running.Clear();
			PlayerPrefs.Forget();
			Input.Clear();
			Time.now = 0;
			Time.deltaTime = 0f;
			frame = 0;
			long left;
			clockAtReset = DateTime.UtcNow;
			if (System.IO.File.Exists(ClockPath) && long.TryParse(System.IO.File.ReadAllText(ClockPath), out left) && left > clockAtReset.Ticks)
			{
				clockAtReset = new DateTime(left, DateTimeKind.Utc);
			}
		}

		static void MarkDestroyed(Transform t)
		{
			foreach (Transform child in t.children)
			{
				MarkDestroyed(child);
			}
			foreach (Component c in t.gameObject.components)
			{
				c.destroyed = true;
			}
			t.gameObject.destroyed = true;
		}

		public static void RunFrame()
		{
			Frame(FrameTime);
		}

		// Runs frames for that much game time: frames of FrameTime, longer ones for long waits.
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 0.001);
			if (frames < 1)
			{
				return;
			}
			frames = Math.Min(frames, MaxFramesPerRun);
			for (int i = 0; i < frames; i++)
			{
				Frame(seconds / frames);
			}
			System.IO.File.WriteAllText(ClockPath, Now.Ticks.ToString());
		}

		static void Frame(float deltaTime)
		{
			frame++;
			Time.deltaTime = deltaTime;
			Time.now += deltaTime;
			Input.NextFrame();
			WWW.AwaitRunning();
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (!mb.started && IsRunning(mb))
					{
						any = true;
						mb.started = true;
						object routine;
						Messages.Send(mb, "Start", null, out routine);
						if (routine is IEnumerator)
						{
							mb.Begin((IEnumerator)routine, null);
						}
					}
				}
				if (!any)
				{
					break;
				}
			}
			SendToRunning("Update");
			ResumeCoroutines(false);
			Animation.Advance(deltaTime);
			SendToRunning("LateUpdate");
			ResumeCoroutines(true);
			Predicate<KeyValuePair<Object, double>> isDue = d => d.Value <= Time.now + 1E-06;
			List<KeyValuePair<Object, double>> due = destroyQueue.FindAll(isDue);
			destroyQueue.RemoveAll(isDue);
			foreach (KeyValuePair<Object, double> d in due)
			{
				DestroyNow(d.Key);
			}
			behaviours.RemoveAll(mb => mb.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		static bool IsRunning(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.isEnabled && mb.awoken && mb.gameObject.activeInHierarchy;
		}

		static void SendToRunning(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started && IsRunning(mb))
				{
					Messages.Send(mb, message, null);
				}
			}
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.owner.destroyed)
				{
					c.done = true;
				}
				if (!c.done && c.Ready(endOfFrame))
				{
					c.Step();
				}
			}
		}

		public static bool QuitRequested;

		// OnApplicationQuit to every script of the scene.
		public static void Quit()
		{
			SendToActive("OnApplicationQuit", null);
		}

		// OnApplicationPause(paused) to every script of the scene.
		public static void Pause(bool paused)
		{
			SendToActive("OnApplicationPause", paused);
		}

		static void SendToActive(string message, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy)
				{
					Messages.Send(mb, message, arg);
				}
			}
		}

		// The mouse (button 0) as the next frames see it.
		public static void SetMouse(Vector3 screenPosition, bool buttonDown)
		{
			Input.SetMouse(screenPosition, buttonDown);
		}

		public static void SetKey(KeyCode key, bool down)
		{
			Input.SetKey(key, down);
		}

		// A script added to an active object, or on an object just activated: Awake once, then OnEnable.
		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Send(mb, "Awake", null);
			}
			if (mb.isEnabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				Messages.Send(mb, "OnEnable", null);
			}
		}

		// The object went active or inactive in the hierarchy, and so did its children that are active
		// themselves.
		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is Animation && nowActive && go.activeInHierarchy)
				{
					((Animation)c).Activated();
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed || go.activeInHierarchy != nowActive)
				{
					continue;
				}
				if (nowActive)
				{
					Wake(mb);
				}
				else
				{
					mb.StopAllCoroutines();
					if (mb.awoken && mb.isEnabled)
					{
						Messages.Send(mb, "OnDisable", null);
					}
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.active && !child.gameObject.destroyed)
				{
					ActiveChanged(child.gameObject, nowActive);
				}
			}
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.now + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				Retire(go, go.activeInHierarchy);
				go.transform.Siblings.Remove(go.transform);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			}
			else if (obj is Component)
			{
				Component c = (Component)obj;
				Retire(c, c.gameObject.activeInHierarchy);
				c.gameObject.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void Retire(GameObject go, bool wasActive)
		{
			foreach (Component c in go.components.ToArray())
			{
				Retire(c, wasActive);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				Retire(child.gameObject, wasActive && child.gameObject.active);
			}
			go.destroyed = true;
		}

		// OnDisable and OnDestroy for a script that was awake, then the component is gone.
		static void Retire(Component c, bool wasActive)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken && !mb.destroyed)
			{
				mb.StopAllCoroutines();
				if (wasActive && mb.isEnabled)
				{
					Messages.Send(mb, "OnDisable", null);
				}
				Messages.Send(mb, "OnDestroy", null);
			}
			c.destroyed = true;
		}
	}
}
