using System.Net.NetworkInformation;

/// <summary>
/// Whether a network is up to reach the game server (the loopback counts: the server may run on
/// this machine).
/// </summary>
public static class Onliner
{
	public static bool isOnline
	{
		get
		{
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (ni.OperationalStatus == OperationalStatus.Up)
				{
					return true;
				}
			}
			return false;
		}
	}
}
