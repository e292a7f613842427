// Stand-in for Unity's Input: the mouse (button 0) and keys as the start program sets them; a press
// or release shows for one frame as GetMouseButtonDown/Up, a key's press as GetKeyDown. There is no
// touch screen.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static Vector3 position;
		static bool button;
		static bool held;
		static bool pressed;
		static bool released;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();

		internal static void SetMouse(Vector3 screenPosition, bool buttonDown)
		{
			position = screenPosition;
			button = buttonDown;
		}

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				keys.Add(key);
			}
			else
			{
				keys.Remove(key);
			}
		}

		internal static void NextFrame()
		{
			pressed = button && !held;
			released = !button && held;
			held = button;
			keysPressed.Clear();
			keysPressed.UnionWith(keys);
			keysPressed.ExceptWith(keysHeld);
			keysHeld.Clear();
			keysHeld.UnionWith(keys);
		}

		internal static void Clear()
		{
			position = Vector3.zero;
			button = held = pressed = released = false;
			keys.Clear();
			keysHeld.Clear();
			keysPressed.Clear();
		}

		public static Vector3 mousePosition { get { return position; } }
		public static int touchCount { get { return 0; } }
		public static bool GetMouseButton(int index) { return index == 0 && held; }
		public static bool GetMouseButtonDown(int index) { return index == 0 && pressed; }
		public static bool GetMouseButtonUp(int index) { return index == 0 && released; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysPressed.Contains(key); }
	}
}
