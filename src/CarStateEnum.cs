/// <summary>State of the delivery truck: parked at the farm, or away with an order.</summary>
public enum CarStateEnum
{
	IDLE,
	GO_FOR_MONEY
}
