namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Callback receiving a raw byte buffer and the count of valid bytes in it.
	/// </summary>
	public delegate void FeedReceivedDelegate(byte[] recvBuffer, int dataLenth);
}
