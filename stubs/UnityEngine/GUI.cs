// Stand-in for Unity's immediate-mode GUI and GUIUtility: nothing is drawn, so no GUI control ever
// holds the mouse (hotControl stays 0).
namespace UnityEngine
{
	public static class GUI
	{
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
		{
		}
	}

	public static class GUIUtility
	{
		public static int hotControl { get; set; }
	}
}
