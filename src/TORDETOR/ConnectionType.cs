namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Connection kinds: none, TCP, UDP or multicast, with None as 0.
	/// </summary>
	public enum ConnectionType
	{
		None,
		Tcp,
		Udp,
		Multicast
	}
}
