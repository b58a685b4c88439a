/*
 * Holds the colour settings for the first volume candle. There are six groups of three colours
 * (BIT, SIT, RS, RB, NAU, NAD) and a sixteen-entry custom colour table. Each group starts as the
 * three shared greys Primery, Secondary and Additional, in that order. Stacked and sawtooth
 * colours are written to XML under fixed element names Color_0 to Color_11, while RS and RB
 * colours use their property names.
 */
using System;
using System.Drawing;

namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Parameters holder class for the 'TORDETOR Volume Candle' color
	/// </summary>
	[Serializable]
	public class OFAVCColorPrameter
	{
		#region Properties

		public ColorCodeType ColorCode;

		/// <summary>
		/// These are public, non-readonly statics read by the constructor. Changing one affects
		/// only instances created afterwards, because each colour is copied in at construction.
		/// </summary>
		public static Color Primery = Color.FromArgb(33, 33, 33);
		public static Color Secondary = Color.FromArgb(65, 65, 65);
		public static Color Additional = Color.FromArgb(100, 100, 100);
	
        /// <summary>
        /// Every group follows the same order, 1 = Primery (33,33,33), 2 = Secondary (65,65,65) and
        /// 3 = Additional (100,100,100), so the third colour of each group is the lightest.
        /// </summary>
        public OFAVCColorPrameter() 
		{
			BITColor1 = Primery;
			BITColor2 = Secondary;
			BITColor3 = Additional;
			SITColor1 = Primery;
			SITColor2 = Secondary;
			SITColor3 = Additional;

			RSColor1 = Primery;
			RSColor2 = Secondary;
			RSColor3 = Additional;
			RBColor1 = Primery;
			RBColor2 = Secondary;
			RBColor3 = Additional;

			NAUColor1 = Primery;
			NAUColor2 = Secondary;
			NAUColor3 = Additional;
			NADColor1 = Primery;
			NADColor2 = Secondary;
			NADColor3 = Additional;	

			// The custom table has sixteen slots, all holding the same value.
			CustomColor = new int[] {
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
				0xFFFFFF };
		}

		#region Stacked Colors

		/// <summary>
		/// The BIT and SIT properties are backed by fields stackedColor0 to stackedColor5 and
		/// stored as Color_0 to Color_5 in the same order. Renaming the properties is safe for XML,
		/// but changing the element names is not.
		/// </summary>
		private Color stackedColor0;
		[System.Xml.Serialization.XmlElement("Color_0", typeof(XmlColor))]
		public Color BITColor1 
		{
			get { return stackedColor0; }
			set { stackedColor0 = value ;}
		}

		private Color stackedColor1;
		[System.Xml.Serialization.XmlElement("Color_1", typeof(XmlColor))]
		public Color BITColor2 
		{
			get { return stackedColor1; }
			set { stackedColor1 = value ;}
		}

		private Color stackedColor2;
		[System.Xml.Serialization.XmlElement("Color_2", typeof(XmlColor))]
		public Color BITColor3
		{
			get { return stackedColor2; }
			set { stackedColor2 = value ;}
		}

		private Color stackedColor3;
		[System.Xml.Serialization.XmlElement("Color_3", typeof(XmlColor))]
		public Color SITColor1 
		{
			get { return stackedColor3; }
			set { stackedColor3 = value ;}
		}

		private Color stackedColor4;
		[System.Xml.Serialization.XmlElement("Color_4", typeof(XmlColor))]
		public Color SITColor2 
		{
			get { return stackedColor4; }
			set { stackedColor4 = value ;}
		}

		private Color stackedColor5;
		[System.Xml.Serialization.XmlElement("Color_5", typeof(XmlColor))]
		public Color SITColor3
		{
			get { return stackedColor5; }
			set { stackedColor5 = value ;}
		}

		#endregion

		#region RS Colors

		/// <summary>
		/// RS and RB colours have no fixed element name, so renaming these properties changes the
		/// stored XML element.
		/// </summary>
		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color RSColor1 { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color RSColor2 { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color RSColor3 { get; set; }

		#endregion

		#region RB Colors

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color RBColor1 { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color RBColor2 { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color RBColor3 { get; set; }

		#endregion

		#region Sawtooth Colors

		/// <summary>
		/// NAU and NAD colours are backed by sawtoothColor0 to sawtoothColor5 and stored as Color_6
		/// to Color_11, which continues the numbering used by the stacked colours.
		/// </summary>
		private Color sawtoothColor0;
		[System.Xml.Serialization.XmlElement("Color_6", typeof(XmlColor))]
		public Color NAUColor1
		{
			get { return sawtoothColor0; }
			set { sawtoothColor0 = value; }
		}

		private Color sawtoothColor1;
		[System.Xml.Serialization.XmlElement("Color_7", typeof(XmlColor))]
		public Color NAUColor2
		{
			get { return sawtoothColor1; }
			set { sawtoothColor1 = value; }
		}

		private Color sawtoothColor2;
		[System.Xml.Serialization.XmlElement("Color_8", typeof(XmlColor))]
		public Color NAUColor3
		{
			get { return sawtoothColor2; }
			set { sawtoothColor2 = value; }
		}

		private Color sawtoothColor3;
		[System.Xml.Serialization.XmlElement("Color_9", typeof(XmlColor))]
		public Color NADColor1
		{
			get { return sawtoothColor3; }
			set { sawtoothColor3 = value; }
		}

		private Color sawtoothColor4;
		[System.Xml.Serialization.XmlElement("Color_10", typeof(XmlColor))]
		public Color NADColor2
		{
			get { return sawtoothColor4; }
			set { sawtoothColor4 = value; }
		}

		private Color sawtoothColor5;
		[System.Xml.Serialization.XmlElement("Color_11", typeof(XmlColor))]
		public Color NADColor3
		{
			get { return sawtoothColor5; }
			set { sawtoothColor5 = value; }
		}

		#endregion

		public int[] CustomColor { get; set; }

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the name of ColorCode only.
		/// </summary>
		public override string ToString()
		{
			return ColorCode.ToString();
		}

	}
	#endregion
}
