/*
 * Type converter that shows LiveProfile values as "Full Chart" or "Session" and parses them back.
 * Any value not matched falls back to FullChart in both directions.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using NinjaTrader.Cbi;

namespace NinjaTrader.Indicator
{
    public class TORDETORLiveProfileConverter : EnumConverter
    {
        private Type _enumType;

        public TORDETORLiveProfileConverter(Type type)
            : base(type)
        {
            _enumType = type;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            // The value is cast to LiveProfile, so other value types are not accepted.
            switch ((TORDETOR.LiveProfile)value)
            {
                case TORDETOR.LiveProfile.FullChart:
                    return "Full Chart";
                case TORDETOR.LiveProfile.Session:
                    return "Session";
            }
            return "Full Chart";
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Text is matched exactly and case-sensitively against the two display strings.
            var formatValue = (string)value;
            switch (formatValue)
            {
                case "Full Chart":
                    return TORDETOR.LiveProfile.FullChart;
                case "Session":
                    return TORDETOR.LiveProfile.Session;
            }
            return TORDETOR.LiveProfile.FullChart;
        }
    }
}
