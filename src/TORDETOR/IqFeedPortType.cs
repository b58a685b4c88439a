namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Names the four IQFeed port roles: Level1, Level2, Lookup and Admin.
	/// </summary>
	public enum IqFeedPortType
	{
		Level1,
		Level2,
		Lookup,
		Admin
	}
}
