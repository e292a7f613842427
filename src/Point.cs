/// <summary>
/// A map cell. Adding or subtracting n moves it n cells along the diagonal.
/// </summary>
public class Point
{
	public const int One = 1;
	public int X;
	public int Y;

	public Point(int pX, int pY)
	{
		X = pX;
		Y = pY;
	}

	public static Point operator +(Point p, int n)
	{
		return new Point(p.X + n, p.Y + n);
	}

	public static Point operator -(Point p, int n)
	{
		return new Point(p.X - n, p.Y - n);
	}
}
