namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Profile scope: the full chart (0) or a single session (1).
	/// </summary>
	public enum LiveProfile
	{
		FullChart = 0,
		Session = 1
	}
}
