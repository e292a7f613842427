// Stand-in for Unity UI's Image: shows a sprite, filled to fillAmount (0 to 1).
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		float fill = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get { return fill; }
			set { fill = System.Math.Clamp(value, 0f, 1f); }
		}
	}
}
