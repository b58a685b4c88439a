namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Trade size filter: none, block or synthetic, with None as 0.
	/// </summary>
	public enum TORDETORTradeSizeFilterType
	{
		None,
		Block,
		Synthetic
	}
}
