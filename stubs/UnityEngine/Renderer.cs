// Stand-in for Unity's Renderer, MeshRenderer and SpriteRenderer: they draw nothing and keep their
// materials (and a sprite's sprite and tint). As in Unity, reading material or materials first gives
// this renderer copies of its shared materials of its own, named "... (Instance)".
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] shared;
		// The renderer the instanced materials belong to; a copy made by Instantiate gets its own.
		int instancedFor;

		public Renderer()
		{
			shared = new Material[] { new Material(Shader.Find(DefaultShader)) };
		}

		internal virtual string DefaultShader
		{
			get { return "Standard"; }
		}

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set
			{
				shared = new Material[] { value };
				instancedFor = 0;
			}
		}

		public Material material
		{
			get { return materials.Length > 0 ? shared[0] : null; }
			set
			{
				shared = new Material[] { value };
				instancedFor = GetInstanceID();
			}
		}

		// A new array each time, as in Unity: setting an element of it changes nothing.
		public Material[] materials
		{
			get
			{
				if (instancedFor != GetInstanceID())
				{
					for (int i = 0; i < shared.Length; i++)
					{
						if (shared[i] != null)
						{
							shared[i] = new Material(shared[i]);
							shared[i].name += " (Instance)";
						}
					}
					instancedFor = GetInstanceID();
				}
				return (Material[])shared.Clone();
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public SpriteRenderer()
		{
			color = Color.white;
		}

		internal override string DefaultShader
		{
			get { return "Sprites/Default"; }
		}

		public Sprite sprite { get; set; }
		public Color color { get; set; }
	}
}
