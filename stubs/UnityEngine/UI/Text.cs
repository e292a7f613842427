// Stand-in for Unity UI's Text: a label's string.
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		public string text { get; set; } = string.Empty;
	}
}
