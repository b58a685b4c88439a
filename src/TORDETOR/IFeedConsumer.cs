namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Implemented by anything that receives market data, each identified by a consumer id string.
	/// </summary>
	public interface IFeedConsumer
	{
		string ConsumerId
		{
			get;
		}

		void OnMarketDataReceived(TORDETORMarketData marketData);
	}
}
