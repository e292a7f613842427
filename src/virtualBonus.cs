/// <summary>
/// One item and count a bank product grants.
/// </summary>
public class virtualBonus
{
	public string name;
	public int count;
}
