// Stand-in for Unity's Screen: the size of the window in pixels, which the start program may set.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}
}
