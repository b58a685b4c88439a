using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using NinjaTrader.TORDETOR;

namespace NinjaTrader.Indicator
{
    #region PersonalAlignmentConverter

    public class TORDETORAlignmentConverter : EnumConverter
    {
        private Type _enumType;

        public TORDETORAlignmentConverter(Type type) : base(type)
        {
            this._enumType = type;
        }

        /*
        Called to show an Alignment value as a string in the property grid.*/
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            // A value that is not an Alignment throws on the cast; any Alignment not listed falls
            // back to the left-to-right label.
            switch ((Alignment) value)
            {
                case Alignment.LeftToRight:
                    return "Left to Right";
                case Alignment.RightToLeft:
                    return "Right to Left";
            }
            return "Left to Right";
        }

        /*
        Called when we need to convert a string value to an Alignment value. This converter
        supports a string value as its source type.*/

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Matching is exact and case-sensitive, so these labels must stay identical to those
            // returned by ConvertTo; any other text becomes LeftToRight.
            String s = (String) value;
            switch (s)
            {
                case "Left to Right":
                    return Alignment.LeftToRight;
                case "Right to Left":
                    return Alignment.RightToLeft;
            }
            return Alignment.LeftToRight;
        }
    }

    #endregion
}
