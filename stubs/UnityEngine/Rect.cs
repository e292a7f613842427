// Stand-in for Unity's Rect: an axis-aligned rectangle by position and size. Setting xMin/xMax/yMin/
// yMax moves that edge and keeps the opposite one.
namespace UnityEngine
{
	public struct Rect
	{
		float rx;
		float ry;
		float rw;
		float rh;

		public Rect(float x, float y, float width, float height)
		{
			rx = x;
			ry = y;
			rw = width;
			rh = height;
		}

		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
		{
		}

		public Rect(Rect source) : this(source.rx, source.ry, source.rw, source.rh)
		{
		}

		public float x { get { return rx; } set { rx = value; } }
		public float y { get { return ry; } set { ry = value; } }
		public float width { get { return rw; } set { rw = value; } }
		public float height { get { return rh; } set { rh = value; } }

		/// <summary>
		/// min and size are read-only here, while Unity's Rect can set both, moving the lower edges
		/// or changing width and height.
		/// </summary>
		public Vector2 min { get { return new Vector2(xMin, yMin); } }
		public Vector2 size { get { return new Vector2(rw, rh); } }

		public Vector2 center
		{
			get { return new Vector2(rx + rw / 2f, ry + rh / 2f); }
			set
			{
				rx = value.x - rw / 2f;
				ry = value.y - rh / 2f;
			}
		}

		public float xMin
		{
			get { return rx; }
			set
			{
				float max = xMax;
				rx = value;
				rw = max - rx;
			}
		}

		public float yMin
		{
			get { return ry; }
			set
			{
				float max = yMax;
				ry = value;
				rh = max - ry;
			}
		}

		public float xMax
		{
			get { return rx + rw; }
			set { rw = value - rx; }
		}

		public float yMax
		{
			get { return ry + rh; }
			set { rh = value - ry; }
		}
	}
}
