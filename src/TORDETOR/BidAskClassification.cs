namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Five-grade scale for bid/ask classification, from Strong (0) to Weak (4).
	/// </summary>
	public enum BidAskClassification
	{
		Strong = 0,
		Positive = 1,
		Zero = 2,
		Negative = 3,
		Weak = 4
	}
}
