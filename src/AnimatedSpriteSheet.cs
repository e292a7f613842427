/*
 * Plays a sprite-sheet animation by moving the main texture's offset across a grid of tiles.
 * ChangeAnimation picks the entry whose materialName appears in the renderer's material name, sets
 * the tile scale and resets the cursor. Update then steps one tile each time the frame index
 * changes, optionally playing back and forth.
 */
using UnityEngine;

[System.Serializable]
public class AnimatedSprite
{
	public string materialName;
	public int uvTileX = 1;
	public int uvTileY = 1;
	public int fps = 10;
	public Vector3 scaleChange;
	public bool reverse;
}

public class AnimatedSpriteSheet : MonoBehaviour
{

	public AnimatedSprite[] animations;
	AnimatedSprite currentAnimation;
	Vector2 size;
	/// <summary>
	/// currentX is a zero-based column; currentY is a one-based row counted from the top.
	/// </summary>
	float currentX = 0f;
	float currentY = 1f;
	int lastIndex = -1;
	bool playForward = true;

	void Start ()
	{
		ChangeAnimation ();
	}

	public void OnViewChange ()
	{
		ChangeAnimation ();
	}

	public void ChangeAnimation ()
	{
		if (animations.Length == 0)
			return;

		currentAnimation = animations [0];
		foreach (AnimatedSprite anim in animations) {
			if (GetComponent<Renderer> ().material.name.Contains (anim.materialName)) {
				currentAnimation = anim;
				break;
			}
		}
		// One tile's share of the texture; a 4 × 2 sheet gives (0.25, 0.5).
		size = new Vector2 (1.0f / currentAnimation.uvTileX, 1.0f / currentAnimation.uvTileY);

		GetComponent<Renderer> ().material.SetTextureScale ("_MainTex", size);		

		lastIndex = -1;
		playForward = true;
		currentX = 0f;
		currentY = 1f;

		//workaround bowls and blances U_U
		if (currentAnimation.scaleChange != Vector3.zero) {
			transform.localScale = currentAnimation.scaleChange;
		}
	}

	void Update ()
	{
		if (currentAnimation == null)
			return;
		// The index only detects a new frame and the tile shown comes from the cursor, so skipped
		// frames still advance just one tile.
		int index = (int)(Time.timeSinceLevelLoad * currentAnimation.fps) % (currentAnimation.uvTileX * currentAnimation.uvTileY);
		if (index != lastIndex) {
			// On a 2-row sheet, row 1 maps to y offset 0.5 and row 2 to 0.
			Vector2 offset = new Vector2 (currentX * size.x, 1.0f - size.y * currentY);
			GetComponent<Renderer> ().material.SetTextureOffset ("_MainTex", offset);

			if (playForward) {
				currentX += 1.0f;
				if (currentX / currentAnimation.uvTileX == 1) {
					if (currentY / currentAnimation.uvTileY == 1) {
						if (!currentAnimation.reverse) {
							currentY = 1f;
							currentX = 0;
						} else {
							// At the last tile, reverse mode steps back to column uvTileX - 2 and
							// plays backwards.
							currentX -= 2;
							playForward = false;
						}
					} else {
						currentX = 0;
						if (currentAnimation.uvTileY != 1) {
							currentY++;
						}
					}
				}
			} else {
				currentX -= 1.0f;
				if (currentX < 0) {
					// Back at the start of row 1, play resumes forward from column 1.
					if (currentY == 1f) {						
						currentX = 1;
						playForward = true;							
					} else {
						currentX = currentAnimation.uvTileX - 1;
						if (currentAnimation.uvTileY != 1) {
							currentY--;
						}
					}
				}
			}

			lastIndex = index;	
		}
	}
}
