/// <summary>State of a map cell for a terrain: not its own, closed (not bought), usable, or disabled.</summary>
public enum MapCellState
{
	NotMy,
	Closed,
	Usable,
	Disabled
}
