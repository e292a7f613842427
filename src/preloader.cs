using UnityEngine;

public class preloader : WindowBase
{

	public preloader()
	{
	}
	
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
