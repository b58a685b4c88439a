/*
 * Lists the alert directions Sell, Buy and None, numbered 0 to 2.
 */
namespace NinjaTrader.TORDETOR
{
	public enum ATAAlertType
	{
		Sell = 0,
		Buy = 1,
		None = 2
	}
}
