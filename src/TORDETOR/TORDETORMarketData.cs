/*
 * Carries one market snapshot: bid, ask, last price, volume, tick id, timestamp, a real-time flag
 * and the last tick's type.
 */
namespace NinjaTrader.TORDETOR
{
    using System;

    public class TORDETORMarketData
    {
        public double Bid { get; set; }
        public double Ask { get; set; }
        public double Last { get; set; }
        public long Volume { get; set; }
        public long TickId { get; set; }
        public DateTime TimeStamp { get; set; }
        public bool IsRealTime { get; set; }
        public TickType LastTickType { get; set; }

        /// <summary>
        /// The text includes every property except LastTickType.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Bid = {0} | Ask = {1} | Last = {2} | Volume = {3} | TickId = {4} | TimeStamp = {5} | IsRealTime = {6}", new object[] { this.Bid, this.Ask, this.Last, this.Volume, this.TickId, this.TimeStamp, this.IsRealTime });
        }
    }
}
