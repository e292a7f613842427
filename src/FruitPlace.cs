/// <summary>
/// Pairs a FixPathPoint with an enabled flag, which is true unless the constructor is told
/// otherwise.
/// </summary>
public class FruitPlace
{
    public FruitPlace(FixPathPoint point, bool isEnabled = true)
    {
        this.Point = point;
        IsEnabled = isEnabled;
    }

    public FixPathPoint Point { get; set; }

    public bool IsEnabled { get; set; }
}
