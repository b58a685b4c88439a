namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Period classifications: None first, followed by six short codes.
	/// </summary>
	public enum TORDETORPeriodClassificationType
	{
		None,
		BIT,
		SIT,
		RS,
		RB,
		NAU,
		NAD
	}
}
