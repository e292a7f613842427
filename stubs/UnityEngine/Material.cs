// Stand-in for Unity's Material and Shader: a shader by name, and the colour, textures, texture
// offsets and scales and render queue a material carries. Nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			Shader shader;
			if (!found.TryGetValue(name, out shader))
			{
				// Any name gives a shader here; Unity returns null for one it cannot find.
				shader = new Shader();
				shader.name = name;
				found[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		const string MainTex = "_MainTex";

		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : string.Empty;
			color = Color.white;
			// Fixed here; Unity takes a new material's queue from its shader.
			renderQueue = 2000;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			renderQueue = source.renderQueue;
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		public Shader shader { get; set; }
		public Color color { get; set; }
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; }

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset(MainTex); }
			set { SetTextureOffset(MainTex, value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale(MainTex); }
			set { SetTextureScale(MainTex, value); }
		}

		Vector2 GetTextureOffset(string name)
		{
			Vector2 offset;
			return offsets.TryGetValue(name, out offset) ? offset : Vector2.zero;
		}

		Vector2 GetTextureScale(string name)
		{
			Vector2 scale;
			return scales.TryGetValue(name, out scale) ? scale : new Vector2(1f, 1f);
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			offsets[name] = value;
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			scales[name] = value;
		}
	}
}
