/*
 * Holds the user-editable settings for the delta candle colouring: ten colours, a size for each,
 * five on/off switches and a sixteen-entry custom colour table. The constructor fills every
 * member, so a fresh instance is ready to use. The class can also be stored as XML, with each
 * Color written through XmlColor.
 */
using System;
using System.Drawing;

namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Parameters holder class for the 'TORDETOR Delta Candle' color
	/// </summary>
	[Serializable]
	public class OFADCColorParameter
	{
		/// <summary>
		/// Only three of the ten colours differ from white (Color2, Color3 and Color7), and all ten
		/// sizes start at 8.
		/// </summary>
		public OFADCColorParameter()
		{
			Color1 = Color.White;
			Color2 = Color.Red;
			Color3 = Color.DodgerBlue;
			Color4 = Color.White;
			Color5 = Color.White;
			Color6 = Color.White;
			Color7 = Color.LimeGreen;
			Color8 = Color.DodgerBlue;
			Color9 = Color.White;
			Color10 = Color.White;

			SizeColor1 = 8;
			SizeColor2 = 8;
			SizeColor3 = 8;
			SizeColor4 = 8;
			SizeColor5 = 8;
			SizeColor6 = 8;
			SizeColor7 = 8;
			SizeColor8 = 8;
			SizeColor9 = 8;
			SizeColor10 = 8;

			// All five switches start on.
			ShowZeroColor = true;
			ShowStrongColor = true;
			ShowWeakColor = true;
			ShowPositiveColor = true;
			ShowNegativeColor = true;

			// The custom table has sixteen slots, all holding the same value; code that indexes it
			// must stay within 0 to 15 unless the array is replaced.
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

		/// <summary>
		/// ColorCode is a public field rather than a property; ToString returns its name.
		/// </summary>
		public ColorCodeType ColorCode;

		/// <summary>
		/// The XmlElement attribute makes the serializer write this Color through XmlColor, which
		/// stores it as one ARGB integer.
		/// </summary>
		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color Color1 { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color Color2 { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color Color3 { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color Color4 { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color Color5 { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color Color6 { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color Color7 { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color Color8 { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color Color9 { get; set; }

		[System.Xml.Serialization.XmlElement(typeof(XmlColor))]
		public Color Color10 { get; set; }

		public int SizeColor1 { get; set; }
		public int SizeColor2 { get; set; }
		public int SizeColor3 { get; set; }
		public int SizeColor4 { get; set; }
		public int SizeColor5 { get; set; }
		public int SizeColor6 { get; set; }
		public int SizeColor7 { get; set; }
		public int SizeColor8 { get; set; }
		public int SizeColor9 { get; set; }

		private int sizeColor10;
		/// <summary>
		/// SizeColor10 is stored under the element name "Int32_0", not its property name, so XML
		/// written before a rename still loads only if this name is kept.
		/// </summary>
		[System.Xml.Serialization.XmlElement("Int32_0")]
		public int SizeColor10
		{
			get { return sizeColor10; }
			set { sizeColor10 = value; }
		}

		public bool ShowZeroColor { get; set; }
		public bool ShowStrongColor { get; set; }
		public bool ShowWeakColor { get; set; }
		public bool ShowPositiveColor { get; set; }
		public bool ShowNegativeColor { get; set; }

		public int[] CustomColor { get; set; }

		public override string ToString()
		{
			return ColorCode.ToString();
		}
	}
}
