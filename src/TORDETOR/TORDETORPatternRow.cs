/*
 * One pattern row: the required bid and ask pattern types.
 */
using System;

namespace NinjaTrader.TORDETOR
{
    [Serializable]
    public class TORDETORPatternRow
    {
        public TORDETORPatternType Bid { get; set; }
        public TORDETORPatternType Ask { get; set; }
    }
}
