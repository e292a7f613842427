// Stand-in for Unity's TextAsset: a text file of the project, as a string.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; private set; }
	}
}
