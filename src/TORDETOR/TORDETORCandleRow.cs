/*
 * Holds one price row of a candle: bid and ask volumes, sums, spreads, ratios and a price scale,
 * identified by Key. Ordering, equality and hashing all use only Key, so rows can be sorted by Key
 * and deduplicated by Key.
 */
using System;
using System.Collections.Generic;



namespace NinjaTrader.TORDETOR
{
    public class TORDETORCandleRow : IComparable<TORDETORCandleRow>, IEqualityComparer<TORDETORCandleRow>
    {
        public long Key { get; set; }
        public int BidVolume { get; set; }
        public int AskVolume { get; set; }
        public int Sum { get; set; }
        public int Sum3 { get; set; }
        public int BidSpread { get; set; }
        public int AskSpread { get; set; }
        public double BidRatio { get; set; }
        public double AskRatio { get; set; }
        public double PriceScale { get; set; }

        /// <summary>
        /// Sorting puts smaller Key first. A null other throws NullReferenceException.
        /// </summary>
        public int CompareTo(TORDETORCandleRow other)
        {
            return this.Key.CompareTo(other.Key);
        }

        /// <summary>
        /// Two rows with the same Key count as equal even when all their volumes differ. Any
        /// instance can act as the comparer, because the method reads only its arguments.
        /// </summary>
        public bool Equals(TORDETORCandleRow x, TORDETORCandleRow y)
        {
            return x.Key.Equals(y.Key);
        }

        /// <summary>
        /// Matches Equals by hashing only Key.
        /// </summary>
        public int GetHashCode(TORDETORCandleRow obj)
        {
            return obj.Key.GetHashCode();
        }
    }
}
