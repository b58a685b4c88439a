namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Which values build the grid: settlement and open, settlement only, or open only.
	/// </summary>
	public enum PSAGridCreationEnum
	{
		SettlementAndOpen,
		SettlementOnly,
		OpenOnly
	}
}
