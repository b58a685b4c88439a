/*
 * Pairs a pattern type value with the label shown for it.
 */
using System;

namespace NinjaTrader.TORDETOR
{
    [Serializable]
    public class TORDETORPatternParameter
    {
        public TORDETORPatternType ParameterValue { get; set; }
        public string ParameterType { get; set; }
    }
}
