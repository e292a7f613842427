// Stand-in for Unity UI's RawImage: shows a texture.
namespace UnityEngine.UI
{
	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}
}
