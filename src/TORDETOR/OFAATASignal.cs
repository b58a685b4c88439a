namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Signal result: none, buy or sell, with None as 0.
	/// </summary>
	public enum OFAATASignal
	{
		None,
		Buy,
		Sell
	}
}
