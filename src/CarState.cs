/// <summary>The names the order desk and the tutorial give the truck's parked state.</summary>
public static class CarState
{
	public const CarStateEnum WAIT = CarStateEnum.IDLE;
	public const CarStateEnum PARKED = CarStateEnum.IDLE;
	public const CarStateEnum Parking = CarStateEnum.IDLE;
}
