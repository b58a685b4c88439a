namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Live alignment options, with None added as the first value.
	/// </summary>
	public enum LiveAlignment
	{
		None,
		RightToLeft,
		LeftToRight
	}
}
