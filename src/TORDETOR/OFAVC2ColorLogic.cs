namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Six color logic choices, where None is 4 and VWAPLogic is 5.
	/// </summary>
	public enum OFAVC2ColorLogic
	{
		Universal = 0,
		ClusterLogic = 1,
		POCLogic = 2,
		ValueLogic = 3,
		None = 4,
		VWAPLogic = 5
	}
}
