/// <summary>
/// Index into Materials' list.
/// </summary>
public enum MaterialType : byte
{
	Sprite,
	Grayscale
}
