using System;
using UnityEngine;

/// <summary>
/// Base of every window. A window is a child of UIManager, inactive while closed: Open activates
/// it, asks TryOpen and hands it to UIManager (which closes the others and places the back);
/// Close asks TryClose (unless forced), runs OnClose and deactivates it a frame later.
/// </summary>
public class WindowBase : GUIElementBase
{
	[Flags]
	public enum WindowSettings
	{
		None = 0,
		ManualCloseOnly = 1,
		NoCloseallOnOpen = 2,
		HideDarkBack = 4,
		TransparentBack = 8
	}

	public WindowSettings Settings;

	public bool IsOpened { get; private set; }

	protected virtual void Awake()
	{
	}

	protected virtual bool TryOpen()
	{
		return true;
	}

	protected virtual bool TryClose()
	{
		return true;
	}

	public virtual bool Open(EntityBase es)
	{
		return Open();
	}

	public virtual bool Open()
	{
		if (!TryOpen())
		{
			return false;
		}
		gameObject.SetActive(true);
		transform.SetAsLastSibling();
		if (!IsOpened)
		{
			IsOpened = true;
			UIManager.Instance.WindowOpened(this);
		}
		OnOpen();
		return true;
	}

	public bool Close(bool force = false)
	{
		if (!IsOpened || (!force && !TryClose()))
		{
			return false;
		}
		IsOpened = false;
		OnClose();
		UIManager.Instance.WindowClosed(this);
		// deactivated a frame later, so what the window started as it closed (a buy action) still runs
		UIManager.Instance.StartCoroutine(Deactivate());
		return true;
	}

	private System.Collections.IEnumerator Deactivate()
	{
		yield return null;
		yield return new WaitForEndOfFrame();
		if (!IsOpened)
		{
			gameObject.SetActive(false);
		}
	}

	public virtual void OnOpen()
	{
		if (onThisOpened != null)
		{
			onThisOpened();
		}
	}

	public virtual void OnClose()
	{
		if (onThisClosed != null)
		{
			onThisClosed();
		}
	}

	public static bool Open<T>() where T : WindowBase
	{
		return UIManager.Instance.GetWindow<T>().Open();
	}

	public static bool Close<T>() where T : WindowBase
	{
		return UIManager.Instance.GetWindow<T>().Close();
	}
}
