/*
 * Serializable holder for one volume profile chart: an identifier, a from/to index range, a
 * dynamic flag and three Windows Forms button references.
 */
#region Using declarations
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;

#endregion


namespace NinjaTrader.Indicator
{
	[Serializable]
	public class TORDETORVolumeProfileChart
	{
		#region Members

		public string GUID { get; set; }

		public int FromIndex { get; set; }
		public int ToIndex { get; set; }
		public bool IsDynamic { get; set; }

		public Button CloseButton;
		public Button LeftDragButton;
		public Button RightDragButton;

		#endregion

	}
}
