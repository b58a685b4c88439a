/*
 * Holds one price level's bid and ask volume, classification and ratio values, and TORDETORCandle
 * keeps one such entry per row key.
 */
namespace NinjaTrader.TORDETOR
{
	public class TORDETORBarPrice
	{
		/// <summary>
		/// Price-only form used for gap-filled levels, where volumes and ratios start at zero.
		/// </summary>
		public TORDETORBarPrice(double price)
		{
			Price = price;
		}
		public TORDETORBarPrice(double price, int bid, int ask, double bRatio, double aRatio)
		{
			Price = price;
			BidVolume = bid;
			AskVolume = ask;
			BidRatio = bRatio;
			AskRatio = aRatio;
		}
		public double Price { get; set; }
		public int BidVolume { get; set; }
		public int AskVolume { get; set; }
		public BidAskClassification BidClassification { get; set; }
		public BidAskClassification AskClassification { get; set; }
		public double BidRatio { get; set; }
		public double AskRatio { get; set; }
	}
}
