/*
 * Opens a window with input disabled; closing it re-enables input.
 */
using UnityEngine;

public class preloader : WindowBase
{

	public void show()
	{
		Control.Disable();
		Open();

	}
	
	public void hide()
	{
		Control.Enable();
		Close(false);
	}
}
