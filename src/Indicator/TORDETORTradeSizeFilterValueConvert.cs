/*
 * Maps TORDETORTradeSizeFilterType members None, Block and Synthetic to their names as strings and
 * back, as an EnumConverter. Unmatched input in either direction falls back to None.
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

    public class TORDETORTradeSizeFilterValueConvert : EnumConverter {

		private Type _enumType;

		public TORDETORTradeSizeFilterValueConvert(Type type) : base(type)  {
			_enumType = type;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
	        // destType is ignored, so a string is returned whatever destination type was asked
	        // for.
	        switch((TORDETORTradeSizeFilterType)value)
            {
                case TORDETORTradeSizeFilterType.None:
                    return "None";
                case TORDETORTradeSizeFilterType.Block:
                    return "Block";
                case TORDETORTradeSizeFilterType.Synthetic:
                    return "Synthetic";
            }
			
			// Any member other than the three listed is shown as "None".
			return "None";
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
	        // Only the exact, case-sensitive names match; "block", padded text or a null value
	        // fall through to None.
	        switch((string)value)
            {
                case "None":
                    return TORDETORTradeSizeFilterType.None;
                case "Block":
                    return TORDETORTradeSizeFilterType.Block;
                case "Synthetic":
                    return TORDETORTradeSizeFilterType.Synthetic;
            }
			
			return TORDETORTradeSizeFilterType.None;
		}

	}
}
