// Stand-in for uniSWF's SpriteSheetMovieClipBehaviour: the swf symbol an object shows through its
// sprite sheet. Awake starts a new sheet when the symbol changed and registers the object's
// material with the TextureManager by name.
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

public class SpriteSheetMovieClipBehaviour : MonoBehaviour
{
	public string swf;
	public string symbolName;
	public SpriteSheet spriteSheet = new SpriteSheet();
	string mSymbol;

	public void Awake()
	{
		string symbol = swf + "/" + symbolName;
		if (mSymbol != null && mSymbol != symbol)
			spriteSheet = new SpriteSheet();
		mSymbol = symbol;
		Renderer r = GetComponent<Renderer>();
		if (r && r.sharedMaterial)
			TextureManager.instance.materials[r.sharedMaterial.name] = r.sharedMaterial;
	}
}
