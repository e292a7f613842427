// The start's commands, one a line (DESIGN.md "The start"), for the start program and the tests:
//   tap NAME, hold NAME, drag NAME TARGET (a NAME, or X,Z on the ground), wait SECONDS, screen,
//   key KEY (a key pressed for a frame, e.g. key Escape), pause (the app sent to the background and
//   back), quit.
// NAME is an object's name or the end of its path ("Parent/Child"), in double quotes if it has spaces;
// active objects are found first; NAME#2 is the second active one of that name (e.g. list tiles).
// An object is pressed with the mouse at its screen point, so the game's own input code sees it;
// a UI object (one with a RectTransform) also gets the pointer and drag handlers and Button.onClick, as
// Unity's event system would call them. `hold` keeps the button down until the next command that
// presses (or `drag`, which drags from there).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
	const int DragSteps = 10;
	static GameObject held;

	// Runs one command; false after `quit`.
	public static bool Execute(string line, TextWriter output)
	{
		List<string> words = Split(line);
		if (words.Count == 0)
		{
			return true;
		}
		string command = words[0];
		float seconds;
		KeyCode key;
		if (command == "quit" && words.Count == 1)
		{
			EngineHost.Quit();
			EngineHost.Run(1f);
			return false;
		}
		if (command == "wait" && words.Count == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
		{
			EngineHost.Run(seconds);
		}
		else if (command == "screen" && words.Count == 1)
		{
			PrintScreen(output);
		}
		else if (command == "key" && words.Count == 2 && Enum.TryParse(words[1], out key))
		{
			EngineHost.SetKey(key, true);
			EngineHost.RunFrame();
			EngineHost.SetKey(key, false);
			EngineHost.RunFrame();
		}
		else if (command == "pause" && words.Count == 1)
		{
			EngineHost.Pause(true);
			EngineHost.Run(1f);
			EngineHost.Pause(false);
			EngineHost.Run(1f);
		}
		else if ((command == "tap" || command == "hold") && words.Count == 2 || command == "drag" && words.Count == 3)
		{
			GameObject target = Find(words[1], output);
			Vector3? point = words.Count == 3 ? GroundPoint(words[2]) : null;
			GameObject to = words.Count == 3 && point == null ? Find(words[2], output) : target;
			if (target != null && to != null)
			{
				if (command == "tap")
				{
					Tap(target);
				}
				else if (command == "hold")
				{
					Hold(target);
				}
				else
				{
					Drag(target, point ?? ScreenPoint(to));
				}
			}
		}
		else
		{
			output.WriteLine("error: unknown command: " + line.Trim());
		}
		return true;
	}

	static List<string> Split(string line)
	{
		List<string> words = new List<string>();
		string[] parts = line.Trim().Split('"');
		for (int i = 0; i < parts.Length; i++)
		{
			if (i % 2 == 1)
			{
				words.Add(parts[i]);
			}
			else
			{
				words.AddRange(parts[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
			}
		}
		return words;
	}

	// The first object, active ones first, whose name (and its parents' names) end the given path.
	public static GameObject Find(string path, TextWriter output)
	{
		GameObject inactive = null;
		int hash = path.LastIndexOf('#'), number, skip = 0;
		if (hash > 0 && int.TryParse(path.Substring(hash + 1), out number))
		{
			skip = number - 1;
			path = path.Substring(0, hash);
		}
		foreach (GameObject go in EngineHost.AllObjects)
		{
			if (EndsPath(go.transform, path))
			{
				if (go.activeInHierarchy && skip-- == 0)
				{
					return go;
				}
				inactive = inactive ?? go;
			}
		}
		output.WriteLine(inactive != null ? "error: " + path + " is not active" : "error: no object " + path);
		return null;
	}

	static bool EndsPath(Transform t, string path)
	{
		int slash = path.LastIndexOf('/');
		if (t == null || t.name != path.Substring(slash + 1))
		{
			return false;
		}
		return slash < 0 || EndsPath(t.parent, path.Substring(0, slash));
	}

	static bool IsUI(GameObject go)
	{
		return go.transform is RectTransform;
	}

	// Where the object is on the screen: through its canvas's camera for UI, the main camera otherwise.
	static Vector3 ScreenPoint(GameObject go)
	{
		Camera camera = Camera.main;
		if (IsUI(go))
		{
			Canvas canvas = go.transform.GetComponentInParent<Canvas>();
			camera = canvas != null ? canvas.worldCamera : null;
			if (camera == null)
			{
				return new Vector3(go.transform.position.x, go.transform.position.y, 0f);
			}
		}
		Vector3 p = camera != null ? camera.WorldToScreenPoint(go.transform.position) : Vector3.zero;
		return new Vector3(p.x, p.y, 0f);
	}

	static void Tap(GameObject go)
	{
		Release();
		Vector3 point = ScreenPoint(go);
		if (!IsUI(go))
		{
			EngineHost.SetMouse(point, true);
			EngineHost.RunFrame();
			EngineHost.SetMouse(point, false);
			EngineHost.Run(0.1f);
			return;
		}
		PointerEventData data = Pointer(go, point);
		EngineHost.SetMouse(point, true);
		Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		EngineHost.RunFrame();
		EngineHost.SetMouse(point, false);
		Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
		EngineHost.Run(0.1f);
	}

	static void Hold(GameObject go)
	{
		Release();
		Vector3 point = ScreenPoint(go);
		EngineHost.SetMouse(point, true);
		if (IsUI(go))
		{
			PointerEventData data = Pointer(go, point);
			Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
		}
		held = go;
		EngineHost.Run(1f);
	}

	static void Release()
	{
		if (held == null)
		{
			return;
		}
		Vector3 point = Input.mousePosition;
		EngineHost.SetMouse(point, false);
		if (IsUI(held))
		{
			PointerEventData data = Pointer(held, point);
			Send<IPointerUpHandler>(held, h => h.OnPointerUp(data));
		}
		held = null;
		EngineHost.Run(0.1f);
	}

	// The screen point of the ground at "X,Z" (world coordinates), or null.
	static Vector3? GroundPoint(string text)
	{
		string[] xz = text.Split(',');
		float x, z;
		if (xz.Length != 2 || !float.TryParse(xz[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			|| !float.TryParse(xz[1], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
		{
			return null;
		}
		Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(x, 0f, z));
		return new Vector3(p.x, p.y, 0f);
	}

	// Presses on the object (or keeps holding it), moves to the target's screen point and lets go.
	static void Drag(GameObject go, Vector3 to)
	{
		Vector3 from = ScreenPoint(go);
		bool ui = IsUI(go);
		PointerEventData data = Pointer(go, from);
		if (held != go)
		{
			Release();
			EngineHost.SetMouse(from, true);
			if (ui)
			{
				Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
			}
			EngineHost.RunFrame();
		}
		else
		{
			from = Input.mousePosition;
		}
		held = null;
		if (ui)
		{
			Send<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
		}
		for (int i = 1; i <= DragSteps; i++)
		{
			Vector3 point = Vector3.Lerp(from, to, (float)i / DragSteps);
			EngineHost.SetMouse(point, true);
			if (ui)
			{
				data.position = point;
				Send<IDragHandler>(go, h => h.OnDrag(data));
			}
			EngineHost.RunFrame();
		}
		EngineHost.SetMouse(to, false);
		if (ui)
		{
			Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
			Send<IEndDragHandler>(go, h => h.OnEndDrag(data));
		}
		EngineHost.Run(0.1f);
	}

	static PointerEventData Pointer(GameObject go, Vector3 point)
	{
		PointerEventData data = new PointerEventData();
		data.position = point;
		data.pressPosition = point;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			data.hovered.Add(t.gameObject);
		}
		return data;
	}

	// As the event system does: the handlers of the nearest object, from this one up, that has an
	// enabled one. A Button takes a click as its onClick.
	static void Send<T>(GameObject go, Action<T> handle) where T : class
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			bool handled = false;
			foreach (Component c in t.gameObject.GetComponents<Component>())
			{
				Behaviour b = c as Behaviour;
				if (b != null && !b.enabled)
				{
					continue;
				}
				if (c is T)
				{
					handled = true;
					Call(() => handle(c as T));
				}
				else if (c is Button && typeof(T) == typeof(IPointerClickHandler))
				{
					handled = true;
					Call(() => ((Button)c).onClick.Invoke());
				}
			}
			if (handled)
			{
				return;
			}
		}
	}

	// Game code called from here logs its exceptions, as it would under Unity's event system.
	static void Call(Action action)
	{
		try
		{
			action();
		}
		catch (Exception e)
		{
			Debug.LogError(e.ToString());
		}
	}

	// The open windows and the texts on screen, under the window (or the top-level object) that shows them.
	static void PrintScreen(TextWriter output)
	{
		string shown = null;
		foreach (GameObject go in EngineHost.AllObjects)
		{
			WindowBase window = go.GetComponent<WindowBase>();
			if (window != null && window.IsOpened && go.activeInHierarchy && go.name != shown)
			{
				shown = go.name;
				output.WriteLine("window " + shown);
			}
			Text text = go.GetComponent<Text>();
			if (text == null || !text.enabled || !go.activeInHierarchy || string.IsNullOrEmpty(text.text))
			{
				continue;
			}
			Transform owner = go.transform;
			while (owner.parent != null && owner.GetComponent<WindowBase>() == null)
			{
				owner = owner.parent;
			}
			if (owner.name != shown)
			{
				shown = owner.name;
				output.WriteLine(owner.GetComponent<WindowBase>() != null ? "window " + shown : shown);
			}
			output.WriteLine("  " + text.name + ": " + text.text.Replace("\r", "").Replace("\n", " / "));
		}
	}
}
