namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Levels one to five; One starts at 1, so Five is 5.
	/// </summary>
	public enum TORDETORLevelValue
	{
		One = 1,
		Two,
		Three,
		Four,
		Five
	}
}
