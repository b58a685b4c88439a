using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using NinjaTrader.TORDETOR;

namespace NinjaTrader.Indicator
{
    public class TORDETORLiveAlignmentConverter : EnumConverter
    {
        private Type _enumType;

        public TORDETORLiveAlignmentConverter(Type type) : base(type)
        {
            this._enumType = type;
        }

        /*
        Called to show a LiveAlignment value as a string in the property grid.*/
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            // A value that is not a LiveAlignment throws on the cast; any member not listed shows
            // as "None", the same default ConvertFrom uses.
            switch ((LiveAlignment)value)
            {
                case LiveAlignment.LeftToRight:
                    return "Left to Right";
                case LiveAlignment.None:
                    return "None";
                case LiveAlignment.RightToLeft:
                    return "Right to Left";
            }
            return "None";
        }

        /*
        Called when we need to convert a string value to a LiveAlignment value. This converter
        supports a string value as its source type.*/

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Labels must match ConvertTo exactly, including case, for a value to survive the
            // round trip; unknown text becomes None.
            String s = (String)value;
            switch (s)
            {
                case "None":
                    return LiveAlignment.None;
                case "Left to Right":
                    return LiveAlignment.LeftToRight;
                case "Right to Left":
                    return LiveAlignment.RightToLeft;
            }
            return LiveAlignment.None;
        }
    }
}
