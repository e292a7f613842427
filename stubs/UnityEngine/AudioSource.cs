// Stand-in for Unity's AudioSource and AudioClip: no sound is made; a source keeps its mute switch.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public bool mute { get; set; }

		public void PlayOneShot(AudioClip clip)
		{
		}
	}
}
