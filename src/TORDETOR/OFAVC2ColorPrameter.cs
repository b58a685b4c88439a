/*
 * Holds the colour settings for the second volume candle: buy, sell and neutral colours for the
 * POC, cluster, value area and VWAP groups, plus a sixteen-entry custom colour table. The
 * constructor fills every colour from orange or yellow. The properties can be stored as XML
 * through XmlColor, and a few keep fixed element names.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Parameters holder class for the 'TORDETOR Volume Candle 2' color
	/// </summary>
	[Serializable]
	public class OFAVC2ColorPrameter
	{
		#region Properties

		public ColorCodeType ColorCode;

		/// <summary>
		/// These three greys are public static fields that are not readonly, so assigning one
		/// changes it for every instance and every other reader.
		/// </summary>
		public static Color Primery = Color.FromArgb(33, 33, 33);
		public static Color Secondary = Color.FromArgb(65, 65, 65);
		public static Color Additional = Color.FromArgb(100, 100, 100);

		/// <summary>
		/// Within each group, the buy, sell and neutral colours start equal. The shade grows
		/// lighter from POC (plain orange) to cluster (ControlPaint.Light) to value area
		/// (ControlPaint.LightLight).
		/// </summary>
		public OFAVC2ColorPrameter()
		{
			POCBuyColor = Color.Orange;
			POCSellColor = Color.Orange;
			POCNeutralColor = Color.Orange;

			ClusterBuyColor = ControlPaint.Light(Color.Orange);
			ClusterSellColor = ControlPaint.Light(Color.Orange);
			ClusterNeutralColor = ControlPaint.Light(Color.Orange);

			VABuyColor = ControlPaint.LightLight(Color.Orange);
			VASellColor = ControlPaint.LightLight(Color.Orange);
			VANeutralColor = ControlPaint.LightLight(Color.Orange);

			VwapBuyColor = Color.Yellow;
			VwapSellColor = Color.Yellow;
			VwapNeutralColor = Color.Yellow;

			// The custom table has sixteen slots, all holding the same value.
			CustomColor = new int[]
			{
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF,
				0xFFFFFF
			};
		}

		/// <summary>
		/// Lightens a colour by adding the same amount to each channel and capping at 255; alpha is
		/// kept. The percentage is first scaled to 0..255 with integer division. For example, perc
		/// 20 gives 255*20/100 = 51, so a red channel of 220 becomes 271 and is capped to 255,
		/// while 100 becomes 151.
		/// </summary>
		private Color Lighter(Color color, int perc)
		{
			perc = (255 * perc) / 100;
			int red = color.R + perc > 255 ? 255 : color.R + perc;
			int green = color.G + perc > 255 ? 255 : color.G + perc;
			int blue = color.B + perc > 255 ? 255 : color.B + perc;

			return Color.FromArgb(color.A, red, green, blue);
		}

		#region Stacked Colors

		private Color pocBuyColor;
		/// <summary>
		/// POCBuyColor, VABuyColor and VASellColor are stored under the fixed names Color_0,
		/// Color_1 and Color_2. The other colours use their property names.
		/// </summary>
		[System.Xml.Serialization.XmlElement("Color_0", typeof(XmlColor))]
		public Color POCBuyColor 
		{
			get { return pocBuyColor; }
			set { pocBuyColor = value ;}
		}

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color POCSellColor { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color POCNeutralColor { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color ClusterBuyColor { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color ClusterSellColor { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color ClusterNeutralColor { get; set; }

		private Color vaBuyColor;
		[System.Xml.Serialization.XmlElement("Color_1", typeof(XmlColor))]
		public Color VABuyColor 
		{
			get { return vaBuyColor; }
			set { vaBuyColor = value ;}
		}

		private Color vaSellColor;
		[System.Xml.Serialization.XmlElement("Color_2", typeof(XmlColor))]
		public Color VASellColor
		{
			get { return vaSellColor; }
			set { vaSellColor = value ;}
		}

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color VANeutralColor { get; set; }


		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color VwapBuyColor { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color VwapSellColor { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color VwapNeutralColor { get; set; }

		#endregion

		public int[] CustomColor { get; set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the name of ColorCode; no colour values are shown.
		/// </summary>
		public override string ToString()
		{
			return ColorCode.ToString();
		}

	}
	#endregion
}
