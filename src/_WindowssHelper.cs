public static class _WindowssHelper
{
	
	public static bool IsManualCloseOnly (this WindowBase.WindowSettings _settings)
	{
		return (_settings & WindowBase.WindowSettings.ManualCloseOnly) > 0;
	}
	
	public static bool IsNoCloseallOnOpen (this WindowBase.WindowSettings _settings)
	{
		return (_settings & WindowBase.WindowSettings.NoCloseallOnOpen) > 0;
	}
	
	public static bool IsHideDarkBack (this WindowBase.WindowSettings _settings)
	{
		return (_settings & WindowBase.WindowSettings.HideDarkBack) > 0;
	}
	
	public static bool IsTransparentBack (this WindowBase.WindowSettings _settings)
	{
		return (_settings & WindowBase.WindowSettings.TransparentBack) > 0;
	}
}
