/*
 * Draws Sprite assets with the immediate-mode GUI. For unpacked or rectangle-packed sprites, UVs
 * come from textureRect divided by the texture size. For tightly packed sprites, UVs come from the
 * bounding box of the mesh UV vertices. Draw(Rect) and Size pick the same case, so aspect and
 * pixel size agree with the UVs drawn.
 */
using UnityEngine;

public static class SpriteTools
{

	//takes an x and y and image scale to draw the sprite
	public static void Draw( this Sprite _sprite, float x, float y , float image_xscale, float image_yscale)
	{
		if( _sprite == null )
			return;
	
		// Moves the origin by the pivot and trim offsets, scaled like the image, so that x and y
		// mark the pivot rather than the corner.
		x-=(_sprite.pivot.x + _sprite.rect.x - _sprite.textureRect.x)*image_xscale;
		y-=(_sprite.pivot.y + _sprite.textureRectOffset.y - _sprite.rect.height)*image_yscale;
	
		Rect screen_coord = new Rect (x, y, _sprite.textureRect.width * image_xscale, _sprite.textureRect.height * image_yscale);
		
		Texture tex = _sprite.texture;
		
		// Example: a 64x32 textureRect at (128,0) in a 256x256 texture gives UVs (0.5, 0, 0.25,
		// 0.125).
		Rect uvs = new Rect (_sprite.textureRect.x / tex.width, _sprite.textureRect.y / tex.height, _sprite.textureRect.width / tex.width, _sprite.textureRect.height / tex.height);
		
		GUI.DrawTextureWithTexCoords (screen_coord, tex, uvs);
	}


	public static void Draw( this Sprite _sprite, Rect _rect)
	{
		if( _sprite == null )
			return;
	
		Texture2D _tex = _sprite.texture;
		
		Rect _uv = _sprite.UVs();
	
		float _ratio = 1.0f;
		
		// Tightly packed sprites have no meaningful textureRect, so their aspect comes from the UV
		// bounds in texture pixels.
		if(!_sprite.packed || _sprite.packingMode == SpritePackingMode.Rectangle)
		{
			_ratio = _sprite.textureRect.width / _sprite.textureRect.height;
		}
		else
		{
			_ratio = (_uv.width * _tex.width) / (_uv.height * _tex.height);
		}
		
		Rect _posRect = new Rect(_rect);
		// Fits the sprite inside _rect while keeping its aspect. For a 100x50 rect, ratio 1 gives
		// 50x50, and ratio 4 gives 200 wide, which is capped to 100x25. The result is then
		// centred.
		_posRect.width = _rect.height * _ratio;
		if(_rect.width <= _posRect.width)
		{
			_posRect.width = _rect.width;
			_posRect.height = _posRect.width / _ratio;
		}
		_posRect.center = _rect.center;
		
		GUI.DrawTextureWithTexCoords(_posRect, _tex, _uv);

	}

	public static Rect UVs( this Sprite _sprite )
	{
		Rect _uv;
		
		if (!_sprite.packed || _sprite.packingMode == SpritePackingMode.Rectangle)
		{
			Texture2D _tex = _sprite.texture;
			_uv = new Rect (_sprite.textureRect.x / _tex.width,
			                     _sprite.textureRect.y / _tex.height,
			                     _sprite.textureRect.width / _tex.width,
			                     _sprite.textureRect.height / _tex.height);
		}
		else
		{		
			//creaet rect that represents unity coords
				
			_uv = new Rect(1,1,-1,-1);
			
			for(int _v=_sprite.uv.Length-1;_v >= 0; _v--)
			{
				// Example: vertices with x at 0.25 and 0.75 and y at 0.5 and 1 give the bounds
				// (0.25, 0.5) to (0.75, 1).
				_uv.xMin = Mathf.Min(_uv.xMin, _sprite.uv[_v].x);
				_uv.xMax = Mathf.Max(_uv.xMax, _sprite.uv[_v].x);
				_uv.yMin = Mathf.Min(_uv.yMin, _sprite.uv[_v].y);
				_uv.yMax = Mathf.Max(_uv.yMax, _sprite.uv[_v].y);
			}
		}
		
		return _uv;
	}
	
	public static Vector2 Size( this Sprite _sprite )
	{
		if (!_sprite.packed || _sprite.packingMode == SpritePackingMode.Rectangle)
		{
			return _sprite.textureRect.size;
		}
		
		else
		{
			var _packedSpriteUV = UVs(_sprite);
			// Turns the UV bounds back into texture pixels. A width of 0.25 on a 512-pixel texture
			// gives 128.
			return new Vector2(_packedSpriteUV.width*_sprite.texture.width, _packedSpriteUV.height*_sprite.texture.height);
		}
	}
}
