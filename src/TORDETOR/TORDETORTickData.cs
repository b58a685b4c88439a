/*
 * Records one trade tick: time, last price, volume, tick type, period, bid, ask and tick id. The
 * constructor sets all eight values.
 */
using System;

namespace NinjaTrader.TORDETOR
{
    public class TORDETORTickData
    {
        public TORDETORTickData(DateTime time, double last, long volume, TickType tick, int period, double bid, double ask, long tickId)
        {
            this.Time = time;
            this.Last = last;
            this.Volume = volume;
            this.Tick = tick;
            this.Period = period;
            this.Bid = bid;
            this.Ask = ask;
            this.TickId = tickId;
        }

        public DateTime Time { get; set; }
        public double Last { get; set; }
        public long Volume { get; set; }
        public TickType Tick { get; set; }
        public int Period { get; set; }
        public double Bid { get; set; }
        public double Ask { get; set; }
        public long TickId { get; set; }

        /// <summary>
        /// Produces a comma-separated line of seven fields, omitting TickId. Time and the numbers
        /// are formatted in the current culture.
        /// </summary>
        public override string ToString()
        {
            return Time.ToString() + "," + Last + "," + Volume + "," + Tick + "," + Period + "," + Bid + "," + Ask;
        }

    }
}
