// Stand-in for Unity's Sprite and SpritePackingMode: a named rectangle of a texture, unpacked, with
// its pivot in pixels and the UVs of its four corners. Sprite.Create makes one, as code makes sprites
// in Unity.
namespace UnityEngine
{
	public enum SpritePackingMode
	{
		Tight = 0,
		Rectangle = 1
	}

	public class Sprite : Object
	{
		Sprite()
		{
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			return sprite;
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public bool packed { get { return false; } }
		public SpritePackingMode packingMode { get { return SpritePackingMode.Rectangle; } }
		public Rect textureRect { get { return rect; } }
		public Vector2 textureRectOffset { get { return Vector2.zero; } }

		public Vector2[] uv
		{
			get
			{
				float x0 = rect.xMin / texture.width, x1 = rect.xMax / texture.width;
				float y0 = rect.yMin / texture.height, y1 = rect.yMax / texture.height;
				return new Vector2[] { new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x1, y0), new Vector2(x0, y0) };
			}
		}
	}
}
