// Stand-in for Unity's Time: game time, advanced only by the frames EngineHost runs (one scene, so
// the level loaded at time 0).
namespace UnityEngine
{
	public static class Time
	{
		internal static double now;

		public static float deltaTime { get; internal set; }
		public static float timeSinceLevelLoad { get { return (float)now; } }
	}
}
