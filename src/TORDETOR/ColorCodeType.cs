namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Picks universal or custom color coding, with Universal as 0.
	/// </summary>
	public enum ColorCodeType
	{
		Universal = 0,
		Custom = 1
	}
}
