namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Twelve ordinal choices, numbered from zero, so One is 0 and Twelve is 11.
	/// </summary>
	public enum PSAAlgoValues
	{
		One,
		Two,
		Three,
		Four,
		Five,
		Six,
		Seven,
		Eight,
		Nine,
		Ten,
		Eleven,
		Twelve
	}
}
