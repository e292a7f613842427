/// <summary>Side of the target a tutorial arrow points from.</summary>
public enum TAroowPos
{
	top,
	left,
	right
}
