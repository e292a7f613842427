using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the windows among its children (open or not), opens and closes them, keeps the list of
/// open windows and puts the dark or transparent back behind the top one.
/// </summary>
public class UIManager : MonoBehaviour
{
	public static UIManager Instance;
	public static event Action<WindowBase> OnWindowOpened;
	public static event Action<WindowBase> OnWindowClosed;

	public Canvas canvas;

	private List<WindowBase> opened = new List<WindowBase>();
	private List<WindowBase> woken = new List<WindowBase>();

	/// <summary>
	/// The windows are saved in the scene as active objects (callers reach UIShop.instance, UIBank.instance
	/// and the like before they first open): each closed one wakes, has its Start before the first
	/// frame, and is then put away.
	/// </summary>
	void Awake()
	{
		Instance = this;
		foreach (WindowBase window in GetComponentsInChildren<WindowBase>(true))
		{
			if (!window.gameObject.activeSelf)
			{
				window.gameObject.SetActive(true);
				woken.Add(window);
			}
		}
	}

	System.Collections.IEnumerator Start()
	{
		yield return null;
		foreach (WindowBase window in woken)
		{
			if (!window.IsOpened)
			{
				window.gameObject.SetActive(false);
			}
		}
	}

	public T GetWindow<T>() where T : WindowBase
	{
		T[] windows = GetComponentsInChildren<T>(true);
		return windows.Length > 0 ? windows[0] : null;
	}

	public void OpenWindow<T>() where T : WindowBase
	{
		GetWindow<T>().Open();
	}

	public bool AnyWindowsOpened()
	{
		// a window that is closing (its OnClose enables the control) no longer counts
		return opened.Exists(w => w.IsOpened);
	}

	/// <summary>
	/// Closes the open windows, except those that close only by their own buttons unless forced.
	/// </summary>
	public void CloseAllWindows(bool force)
	{
		foreach (WindowBase window in opened.ToArray())
		{
			if (force || !window.Settings.IsManualCloseOnly())
			{
				window.Close(force);
			}
		}
	}

	public void WindowOpened(WindowBase pWindow)
	{
		if (!pWindow.Settings.IsNoCloseallOnOpen())
		{
			CloseAllWindows(false);
		}
		opened.Add(pWindow);
		ShowBack();
		if (OnWindowOpened != null)
		{
			OnWindowOpened(pWindow);
		}
	}

	public void WindowClosed(WindowBase pWindow)
	{
		opened.Remove(pWindow);
		ShowBack();
		if (OnWindowClosed != null)
		{
			OnWindowClosed(pWindow);
		}
	}

	private void ShowBack()
	{
		WindowBase top = opened.Count > 0 ? opened[opened.Count - 1] : null;
		if (top == null || top.Settings.IsHideDarkBack())
		{
			WindowBackground.Close();
		}
		else if (top.Settings.IsTransparentBack())
		{
			WindowBackground.ShowTransparent(top);
		}
		else
		{
			WindowBackground.Show(true, top);
		}
	}
}
