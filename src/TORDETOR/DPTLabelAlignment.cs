namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Eight choices for placing the price and note labels, or for hiding them.
	/// </summary>
	public enum DPTLabelAlignment
	{
		PriceOnRightNoteOnLeft,
		PriceOnLeftNoteOnRight,
		PriceNoteOnRight,
		PriceNoteOnLeft,
		NoteOnlyOnRight,
		NoteOnlyOnLeft,
		NoteOnlyOnRightAndLeft,
		DoNotShow
	}
}
