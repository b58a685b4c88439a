namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Stop-run calculation done automatically (0) or manually (1).
	/// </summary>
	public enum TORDETORStopRunCalculationType
	{
		Automatic = 0,
		Manual = 1
	}
}
