/*
 * Where a visitor is on its way; saved as a byte number, so the order is kept.
 */
public enum MobState
{
	Idle,
	Forward,
	Wait,
	Back,
	Home,
}
