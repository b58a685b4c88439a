/*
 * Maps TORDETORLevelValue members One through Five to the digit strings "1" to "5" and back, as an
 * EnumConverter for TypeDescriptor-based display and parsing. Anything outside those five falls
 * back to One or "1" in either direction.
 */
namespace NinjaTrader.Indicator
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Xml.Serialization;

    using NinjaTrader.Cbi;
    using NinjaTrader.Data;
    using NinjaTrader.Gui.Chart;
    using NinjaTrader.TORDETOR;
    
    using TORDETOR = NinjaTrader.TORDETOR;

    public class OFADCValueConvert : EnumConverter {

		private Type _enumType;

		public OFADCValueConvert(Type type) : base(type)  {
			_enumType = type;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
            // destType is never consulted, so the result is always one of the five digit strings.
            switch ((TORDETORLevelValue)value)
            {
                case TORDETORLevelValue.One:
                    return "1";
                case TORDETORLevelValue.Two:
                    return "2";
                case TORDETORLevelValue.Three:
                    return "3";
                case TORDETORLevelValue.Four:
                    return "4";
                case TORDETORLevelValue.Five:
                    return "5";
            }
			
			// Members other than One to Five end up here and are shown as "1".
			return "1";
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            // Matching is exact and case-sensitive with no trimming, so " 2" or a null value skips
            // every case and falls through to One.
            switch ((string)value)
            {
                case "1":
                    return TORDETORLevelValue.One;
                case "2":
                    return TORDETORLevelValue.Two;
                case "3":
                    return TORDETORLevelValue.Three;
                case "4":
                    return TORDETORLevelValue.Four;
                case "5":
                    return TORDETORLevelValue.Five;
            }
			
			return TORDETORLevelValue.One;
		}

	}
}
