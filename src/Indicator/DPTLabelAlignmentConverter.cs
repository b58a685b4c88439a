/*
 * Shows each TORDETOR.DPTLabelAlignment value as a readable label and parses those labels back,
 * using EnumConverter's type-conversion hooks. ConvertTo and ConvertFrom keep mirrored string
 * tables, so a label must be spelled identically in both switches for a value to round-trip.
 * Anything unrecognised in either direction falls back to PriceOnRightNoteOnLeft.
 */
#region Using declarations
using System;
using System.ComponentModel;
using System.Globalization;
#endregion

namespace NinjaTrader.Indicator
{
	public class DPTLabelAlignmentConverter : EnumConverter
	{
		private Type _enumType;

		public DPTLabelAlignmentConverter(Type type) : base(type)
		{
			_enumType = type;
		}

		/// <summary>
		/// Always returns a string, whatever destType is. The value is unboxed directly, so a null
		/// or non-DPTLabelAlignment value throws rather than reaching default, which only catches
		/// enum numbers without a named case.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			switch ((TORDETOR.DPTLabelAlignment) value)
			{
				case TORDETOR.DPTLabelAlignment.PriceOnRightNoteOnLeft:	return "Price on Right, Note on Left";
				case TORDETOR.DPTLabelAlignment.PriceOnLeftNoteOnRight:	return "Price on Left, Note on Right";
				case TORDETOR.DPTLabelAlignment.PriceNoteOnRight:			return "Price and Note on Right";
				case TORDETOR.DPTLabelAlignment.PriceNoteOnLeft:				return "Price and Note on Left";
				case TORDETOR.DPTLabelAlignment.NoteOnlyOnRight:				return "Note Only on Right";
				case TORDETOR.DPTLabelAlignment.NoteOnlyOnLeft:				return "Note Only on Left";
				case TORDETOR.DPTLabelAlignment.NoteOnlyOnRightAndLeft:return "Note Only on Right and Left";
				case TORDETOR.DPTLabelAlignment.DoNotShow:							return "Do not show";
				default:																	return "Price on Right, Note on Left";
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive, so "do not show" misses DoNotShow and falls back
		/// to PriceOnRightNoteOnLeft. A null string also lands in default, while a non-string value
		/// throws InvalidCastException.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			switch ((string) value)
			{
				case "Price on Right, Note on Left":	return TORDETOR.DPTLabelAlignment.PriceOnRightNoteOnLeft;
				case "Price on Left, Note on Right":	return TORDETOR.DPTLabelAlignment.PriceOnLeftNoteOnRight;
				case "Price and Note on Right":				return TORDETOR.DPTLabelAlignment.PriceNoteOnRight;
				case "Price and Note on Left":				return TORDETOR.DPTLabelAlignment.PriceNoteOnLeft;
				case "Do not show":										return TORDETOR.DPTLabelAlignment.DoNotShow;
				case "Note Only on Left":									return TORDETOR.DPTLabelAlignment.NoteOnlyOnLeft;
				case "Note Only on Right":								return TORDETOR.DPTLabelAlignment.NoteOnlyOnRight;
				case "Note Only on Right and Left": 			return TORDETOR.DPTLabelAlignment.NoteOnlyOnRightAndLeft;
				default:																	return TORDETOR.DPTLabelAlignment.PriceOnRightNoteOnLeft;
			}
		}
	}
}
