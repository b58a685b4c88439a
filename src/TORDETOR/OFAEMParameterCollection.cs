/*
 * Builds one fixed table of eight pattern choices, each pairing a TORDETORPatternType value with
 * its display label. The static constructor fills the table once, before first use. GetParametert
 * hands callers that table as a list.
 */
using System.Collections.Generic;
using System.Linq;

namespace NinjaTrader.TORDETOR
{
    public class OFAEMParameterCollection
    {
        /// <summary>
        /// The array order here sets the order callers see, starting with ANY and ending with
        /// NEGETIVETOWEAK.
        /// </summary>
        static OFAEMParameterCollection()
        {
            _emParameters = new TORDETORPatternParameter[8];

            _emParameters[0] = new TORDETORPatternParameter() { ParameterValue = TORDETORPatternType.ANY, ParameterType = "Any" };
            _emParameters[1] = new TORDETORPatternParameter() { ParameterValue = TORDETORPatternType.ZERO, ParameterType = "Zero" };
            _emParameters[2] = new TORDETORPatternParameter() { ParameterValue = TORDETORPatternType.STRONG, ParameterType = "Strong" };
            _emParameters[3] = new TORDETORPatternParameter() { ParameterValue = TORDETORPatternType.WEAK, ParameterType = "Weak" };
            _emParameters[4] = new TORDETORPatternParameter() { ParameterValue = TORDETORPatternType.GREATERTHANWEAK, ParameterType = "Greater than Weak" };
            _emParameters[5] = new TORDETORPatternParameter() { ParameterValue = TORDETORPatternType.LESSTHANSTRONG, ParameterType = "Less than Strong" };
            _emParameters[6] = new TORDETORPatternParameter() { ParameterValue = TORDETORPatternType.POSITIVETOSTRONG, ParameterType = "Positive to Strong" };
            _emParameters[7] = new TORDETORPatternParameter() { ParameterValue = TORDETORPatternType.NEGETIVETOWEAK, ParameterType = "Negative to Weak" };
        }

        private static TORDETORPatternParameter[] _emParameters;

        /// <summary>
        /// ToList returns a new List on each call, so adding or removing items does not touch the
        /// table. The items themselves are the shared instances, so changing an item's properties
        /// changes it for every later caller.
        /// </summary>
        public static List<TORDETORPatternParameter> GetParametert()
        {
            return _emParameters.ToList<TORDETORPatternParameter>();
        }
    }
}
