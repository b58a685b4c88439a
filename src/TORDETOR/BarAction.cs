using NinjaTrader.Data;
using System;

namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Callback signature receiving one bar's prices, its time, its volume and a realtime flag.
	/// </summary>
	public delegate void BarAction(Bars bars, double open, double high, double low, double close, DateTime time, long volume, bool isRealtime);
}
