namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Two ways to align drawn output, with RightToLeft as value 0.
	/// </summary>
	public enum Alignment
	{
		RightToLeft = 0,
		LeftToRight = 1
	}
}
