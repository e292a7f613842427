// Stand-in for Unity's AudioSource and AudioClip: no sound is made; a source keeps its mute switch
// and the last clip it was asked to play.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public bool mute { get; set; }

		internal AudioClip lastPlayed;

		public void PlayOneShot(AudioClip clip)
		{
			lastPlayed = clip;
		}
	}
}
