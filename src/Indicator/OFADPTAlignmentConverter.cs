/*
 * Shows TORDETOR.Alignment as "Right" or "Left" and parses those labels back, with RightToLeft as
 * the fallback in both directions.
 */
#region Using declarations
using System;
using System.ComponentModel;
using System.Globalization;
#endregion

namespace NinjaTrader.Indicator
{
	public class OFADPTAlignmentConverter : EnumConverter
	{
		private Type _enumType;

		public OFADPTAlignmentConverter(Type type) : base(type)
		{
			_enumType = type;
		}

		/// <summary>
		/// Any value besides LeftToRight, including undefined enum numbers, displays as "Right". A
		/// null or non-Alignment value throws on the unbox.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			switch ((TORDETOR.Alignment) value)
			{
				case TORDETOR.Alignment.RightToLeft:	return "Right";
				case TORDETOR.Alignment.LeftToRight:	return "Left";
				default:												return "Right";
			}
		}

		/// <summary>
		/// Only the exact string "Left" yields LeftToRight; null, "left" or any other text gives
		/// RightToLeft.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			switch ((string) value)
			{
				case "Right":		return TORDETOR.Alignment.RightToLeft;
				case "Left":		return TORDETOR.Alignment.LeftToRight;
				default:				return TORDETOR.Alignment.RightToLeft;
			}
		}
	}
}
