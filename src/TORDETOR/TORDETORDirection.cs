namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Direction of movement: none, up or down, with None as 0.
	/// </summary>
	public enum TORDETORDirection
	{
		None,
		Up,
		Down
	}
}
