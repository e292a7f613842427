// Stand-in for Unity UI's Graphic: a UI element with a colour and a material; nothing is drawn.
// Without a material of its own it shows the default UI material.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		static Material defaultMaterial;
		Material own;

		public Color color { get; set; } = Color.white;

		public Material material
		{
			get
			{
				if (own != null)
				{
					return own;
				}
				if (defaultMaterial == null)
				{
					defaultMaterial = new Material(Shader.Find("UI/Default"));
					defaultMaterial.name = "Default UI Material";
				}
				return defaultMaterial;
			}
			set { own = value; }
		}
	}
}
