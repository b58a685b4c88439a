namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Where a trade fell relative to the bid and ask, with Unknown first.
	/// </summary>
	public enum TickType
	{
		Unknown,
		BelowBid,
		AtBid,
		BetweenBidAsk,
		AtAsk,
		AboveAsk
	}
}
