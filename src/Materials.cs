/*
 * Switches Images between their default material and one shared additive material, and looks up
 * materials from a serialized list by index. The additive material is built lazily from the
 * "UI/Additive" shader and reused on later calls. The last constructed instance serves the static
 * Get lookup.
 */
using UnityEngine;
using UnityEngine.UI;

public class Materials : MonoBehaviour
{
    public enum SpriteMode
    {
        Normal,
        Additive
    }

    static Shader _additiveShader;
    static Material _additiveMaterial;

    [SerializeField]
    Material[] list = new Material[0];

    static Material additiveMaterial
    {
        get
        {
            // Built once and then cached; HideAndDontSave keeps it out of the hierarchy and out of
            // saved scenes.
            if (_additiveMaterial)
                return _additiveMaterial;

            if (_additiveShader == null)
                _additiveShader = Shader.Find("UI/Additive");

            _additiveMaterial = new Material(_additiveShader);

            _additiveMaterial.hideFlags = HideFlags.HideAndDontSave;

            return _additiveMaterial;
        }
    }

    public static void ToggleSpriteMode(Image[] sprites, SpriteMode spriteMode)
    {
        if (sprites == null || sprites.Length == 0)
            return;

        switch (spriteMode)
        {
            case SpriteMode.Normal:
                for (int i = 0; i < sprites.Length; i++)
                {
                    if (sprites[i].material)
                    {
                        // A null material makes the Image fall back to its default UI material.
                        sprites[i].material = null;                        
                    }
                }

                break;
            
            case SpriteMode.Additive:
                for (int i = 0; i < sprites.Length; i++)
                    sprites[i].material = additiveMaterial;

                break;
        }
    }


	public Materials()
	{
		// Each construction overwrites the shared instance, so the last one created serves Get.
		instance = this;
	}

	static Materials instance;

	public static Material Get(MaterialType _type)
	{
		// The enum value, cast to byte, is the index into list, so list order must follow the
		// enum.
		return instance.list[(byte)_type];
	}



}
