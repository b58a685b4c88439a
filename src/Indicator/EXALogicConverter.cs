/*
 * Converts the two EXAMOALogic values to and from the text a property grid shows, so a user can
 * pick them from a list.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace NinjaTrader.Indicator
{
    public class EXALogicConverter : EnumConverter
    {
        private Type _enumType;

        /// <summary>
        /// TypeConverter to show values in property-grid for selection of Enums.
        /// </summary>
        public EXALogicConverter(Type type)
            : base(type)
        {
            _enumType = type;
        }

        /// <summary>
        /// ConvertTo override
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            // The value is cast to EXAMOALogic whatever destType asks for; UserDefined gives "User
            // Defined" and every other value falls through to "Auto".
            switch ((TORDETOR.EXAMOALogic)value)
            {
                case TORDETOR.EXAMOALogic.UserDefined:
                    return "User Defined";
                case TORDETOR.EXAMOALogic.Auto:
                default:
                    return "Auto";
            }
        }

        /// <summary>
        /// ConvertFrom override
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            switch ((string)value)
            {
                case "Auto": return TORDETOR.EXAMOALogic.Auto;
                case "User Defined": return TORDETOR.EXAMOALogic.UserDefined;
                // Any text other than the two display strings maps to Auto instead of failing.
                default: return TORDETOR.EXAMOALogic.Auto;
            }
        }
    }
}
