/*
 * Holds one session's bar index range and start and end times, plus base index bounds.
 */
using System;

namespace NinjaTrader.Indicator
{
    public class SessionBarData
    {
        public int startIndex;
        public int endIndex;
        public DateTime sessionStartTime;
        public DateTime sessionEndTime;
        public int baseStartIndex;
        public int baseEndIndex;
    }
}
