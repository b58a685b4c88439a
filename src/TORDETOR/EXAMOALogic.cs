namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Chooses automatic or user-defined logic, with Auto as the first value.
	/// </summary>
	public enum EXAMOALogic
	{
		Auto,
		UserDefined
	}
}
