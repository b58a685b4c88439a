/*
 * Links the chart's bar type to a volume-cluster calculation and display. On each bar update the
 * indicator takes the candle that matches the current bar from the bar type's logic object, copies
 * its net volume, COT volume and probe direction into series, and asks the logic object to compute
 * that candle's cluster. It keeps the primary, secondary and additional price lists from the most
 * recent call. How it is drawn depends on the panel: at panel 1 or below, OnStartUp hands the
 * settings to the logic object, and in a higher panel Plot draws through the logic object on each
 * repaint. OnTermination asks the logic object to remove the cluster.
 */
#region Using declarations

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Xml.Serialization;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.TORDETOR;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using NinjaTrader.Gui.Design;

#endregion


namespace NinjaTrader.Indicator
{
	#region OFAVCValueConvert

	/// <summary>
	/// Maps the five level values to the strings "1" to "5" for the property grid and back again.
	/// </summary>
	public class OFAVCValueConvert : EnumConverter
	{
		private Type _enumType;

		public OFAVCValueConvert(Type type) : base(type)
		{
			this._enumType = type;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			switch( (TORDETORLevelValue)value )
			{
				case TORDETORLevelValue.One: 
					return "1";
				case TORDETORLevelValue.Two: 
					return "2";
				case TORDETORLevelValue.Three: 
					return "3";
				case TORDETORLevelValue.Four: 
					return "4";
				case TORDETORLevelValue.Five: 
					return "5";
			}
			// Any value outside the five cases is shown as "1", the same as One.
			return "1";
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// A null string matches no case and falls through to One. A non-string value fails
			// this cast.
			string v = (string)value;
			switch( v )
			{
				case "1": 
					return TORDETORLevelValue.One;
				case "2": 
					return TORDETORLevelValue.Two;
				case "3": 
					return TORDETORLevelValue.Three;
				case "4": 
					return TORDETORLevelValue.Four;
				case "5": 
					return TORDETORLevelValue.Five;
			}
			return TORDETORLevelValue.One;
		}
	}
	#endregion

	#region PersonalColorEditor

	public class OFAVCColorEditor : UITypeEditor
	{
		#region UITypeEditor Overrides

		/// <summary>
		/// Modal gives the property a "..." button, and clicking it calls EditValue.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/*
		When called, provides an instance of IWindowsFormsEditorService through
		which we can display a form as a dropdown list or a modal dialog box.
		This method is called when the user click on the ... button (or the down arrow
		if we used UITypeEditorEditStyle.DropDown instead of UITypeEditorEditStyle.Modal*/
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The incoming value comes back unchanged if there is no provider or editor service,
			// if the value is not an OFAVCColorPrameter, or if the dialog is cancelled.
			if (provider != null)
			{
				IWindowsFormsEditorService svc = (IWindowsFormsEditorService) provider.GetService(typeof (IWindowsFormsEditorService));
				if (svc != null)
				{
					if (value is OFAVCColorPrameter)
					{
						OFAVCColorDialog picker = new OFAVCColorDialog(value as OFAVCColorPrameter);
						if(picker.ShowDialog() == DialogResult.OK)
						{
							// Only an OK result replaces the value with the dialog's
							// ParameterValue. The dialog is disposed after either result.
							value = picker.ParameterValue;
						}
						picker.Dispose();
					}
				}
			}
			return value;
		}

		#endregion
	}

	#endregion

	[Description("TORDETOR™ Volume Cluster Analysis Indicator")]
	public class TORDETORVolumeCluster : Indicator
	{
		#region Variables

		/// <summary>
		/// Hidden from the grid and from saved settings. When it is true and the indicator is at
		/// panel 1 or below, OnStartUp registers the cluster with the bar type.
		/// </summary>
		[XmlIgnore()]
		[Browsable(false)]
		public bool AttachToBars = true;

		/// <summary>
		/// With the default Three, VolumeClusterAverage is 0.618, and the default spreads 4 and 6
		/// satisfy responsive &lt; initiating.
		/// </summary>
		private TORDETORLevelValue _clusterConcentration = TORDETORLevelValue.Three;
		private int _responsiveValue = 4;
		private int _initiatingValue = 6;
		private OFAVCColorPrameter _volumeClusterColors = new OFAVCColorPrameter();
		private bool _showSecondaryColor = true;
		private bool _showAdditionalColor = true;
		private bool _useGradientColor = true;
		private bool _showPeriodClassification = false;

		private IntSeries _netVolume;
		private IntSeries _cotVolume;
		private StringSeries _probeDirection;
		private DataSeries _primaryPrice;
		private StringSeries _periodClassfication;
		private List<double> _primaryPrices;
		private List<double> _sercondaryPrices;
		private List<double> _additionalPrices;

		#endregion

		#region Parameters Inputs

		[TypeConverter(typeof(OFAVCValueConvert))]
		[Description("Cluster Concentration level")]
		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\r\r\r\r\r\r\rCluster Concentration")]
		public TORDETORLevelValue ClusterConcentration
		{
			get { return _clusterConcentration; }
			set { _clusterConcentration = value; }
		}

		/// <summary>
		/// The grid setter enforces strict order against the current initiating value: with
		/// initiating at 6, setting 6 throws and setting 5 is accepted.
		/// </summary>
		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\r\r\r\r\r\rResponsive Spread")]
		[Description("Responsive Value")]
		[XmlIgnore()]
		public int ResponsiveValue
		{
			get { return _responsiveValue; }
			set
			{
				if (value >= _initiatingValue)
					throw new Exception("Responsive value must be less than initiating value");
				_responsiveValue = value;
			}
		}

		// saved settings give the responsive spread back before the initiating spread, so it is restored unchecked
		[Browsable(false)]
		[XmlElement("ResponsiveValue")]
		public int ResponsiveValueSerialize
		{
			get { return _responsiveValue; }
			set { _responsiveValue = value; }
		}

		/// <summary>
		/// Requires a value strictly above the responsive spread. Changing the pair from 4/6 to
		/// 8/10 in the grid has to start with initiating: setting responsive to 8 first throws
		/// because 8 &gt;= 6. This property is serialized through its checked setter.
		/// </summary>
		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\r\r\r\r\rInitiating Spread")]
		[Description("Initiating Value")]
		public int InitiatingValue
		{
			get
			{
				try
				{
					return _initiatingValue;
				}
				catch
				{
					return -1;
				}
			}
			set
			{
				if (value <= _responsiveValue)
					throw new Exception("Initiating value must be greater than responsive value");
				_initiatingValue = value;
			}
		}

		/// <summary>
		/// Uses OFAVCColorEditor so the grid opens the modal color dialog for this property.
		/// </summary>
		[Editor(typeof(OFAVCColorEditor), typeof(UITypeEditor))]
		[Description("Color codes for classification")]
		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\r\r\r\rColor Codes")]
		public OFAVCColorPrameter VolumeClusterColors
		{
			get { return _volumeClusterColors; }
			set { _volumeClusterColors = value; }
		}

		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\r\r\rShow Secondary Levels")]
		[Description("Show secondary color classification")]
		public bool ShowSecondaryColor
		{
			get { return _showSecondaryColor; }
			set { _showSecondaryColor = value; }
		}

		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\r\rShow Additional Levels")]
		[Description("Show additional color classification")]
		public bool ShowAdditionalColor
		{
			get { return _showAdditionalColor; }
			set { _showAdditionalColor = value; }
		}

		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\rShow Period Classification")]
		[Description("Show Period Classification")]
		public bool ShowPeriodClassification
		{
			get { return _showPeriodClassification; }
			set { _showPeriodClassification = value; }
		}

		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\rUse Gradient Color")]
		[Description("Use Gradient Color")]
		public bool UseGradientColor
		{
			get { return _useGradientColor; }
			set { _useGradientColor = value; }
		}
		#endregion

		#region Misc Properties

		/// <summary>
		/// Turns the concentration level into the ratio given to the logic object: One 0.382, Two
		/// 0.5, Three 0.618, Four 0.764, Five 1.0. The same value reaches OnBarUpdate, OnStartUp
		/// and Plot.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore()]
		public double VolumeClusterAverage
		{
			get
			{
				switch (ClusterConcentration)
				{
					case TORDETORLevelValue.One: 
						return 0.382;
					case TORDETORLevelValue.Two: 
						return 0.5;
					case TORDETORLevelValue.Three: 
						return 0.618;
					case TORDETORLevelValue.Four: 
						return 0.764;
					case TORDETORLevelValue.Five: 
						return 1.000;
				}
				return 0.382;
			}
		}

		[Browsable(false)]
		[XmlIgnore()]
		public IntSeries NetVolume
		{
			get { return _netVolume; }
		}


		[Browsable(false)]
		[XmlIgnore()]
		public IntSeries CotVolume
		{
			get { return _cotVolume; }
		}

		[Browsable(false)]
		[XmlIgnore()]
		public StringSeries ProbeDirection
		{
			get { return _probeDirection; }
		}

		[Browsable(false)]
		[XmlIgnore()]
		public DataSeries PrimaryPrice
		{
			get { return _primaryPrice; }
		}

		[Browsable(false)]
		[XmlIgnore()]
		public StringSeries PeriodClassfication
		{
			get { return _periodClassfication; }
		}

		[Browsable(false)]
		[XmlIgnore()]
		public List<double> PrimaryPrices
		{
			// Update() runs first so that pending bar processing finishes before the list is read.
			// The list returned is whichever one the last OnBarUpdate assigned.
			get
			{
				this.Update();
				return _primaryPrices;
			}
		}

		[Browsable(false)]
		[XmlIgnore()]
		public List<double> SecndaryPrices
		{
			get
			{
				this.Update();
				return _sercondaryPrices;
			}
		}

		[Browsable(false)]
		[XmlIgnore()]
		public List<double> AdditionalPrices
		{
			get
			{
				this.Update();
				return _additionalPrices;
			}
		}

		#endregion

		#region CBI Functions

		/// <summary>
		/// The lists start empty, so the price getters return an empty list, not null, before any
		/// bar is processed. With CalculateOnBarClose false, OnBarUpdate also runs on intrabar
		/// updates.
		/// </summary>
		protected override void Initialize()
		{
			Name = " TORDETOR/VCA";
			this._netVolume = new IntSeries(this);
			this._cotVolume = new IntSeries(this);
			this._probeDirection = new StringSeries(this);
			this._primaryPrice = new DataSeries(this);
			this._periodClassfication = new StringSeries(this);
			this._sercondaryPrices = new List<double>();
			this._primaryPrices = new List<double>();
			this._additionalPrices = new List<double>();
			this.DisplayInDataBox = false;
			this.CalculateOnBarClose = false;
			this.PlotsConfigurable = false;
			this.PaintPriceMarkers = false;
			this.Overlay = true;
			this.ZOrder = 100;
		}

		protected override void OnBarUpdate()
		{
			// Only TORDETOR bar types are handled, and CurrentBar must be a valid index into
			// Candles. When either fails, the series are left unset for that bar.
			TORDETORBarsType TORDETORBarType = Bars.BarsType as TORDETORBarsType;
			if (TORDETORBarType != null && TORDETORBarType.TORDETORLogicObject.Candles.Count > 0 && CurrentBar < TORDETORBarType.TORDETORLogicObject.Candles.Count)
			{
				// Candles is indexed by CurrentBar, so the candle list and the chart's bars must
				// stay aligned one to one.
				TORDETORCandle bar = TORDETORBarType.TORDETORLogicObject.Candles[CurrentBar];
				NetVolume.Set(bar.NetVolume);
				CotVolume.Set(bar.CotVolume);
				ProbeDirection.Set(bar.ProbeDirection.ToString());
				List<double> primary, secondary, additional;
				TORDETORPeriodClassificationType classficationType;
				// Uses the instrument's tick size, the candle, the concentration ratio and the two
				// spreads. It returns the primary price and fills the classification and the three
				// price lists.
				double primaryPrice =
					TORDETORBarType.TORDETORLogicObject.CalculateVolumeCluster(Instrument.MasterInstrument.TickSize, bar, VolumeClusterAverage, _responsiveValue, _initiatingValue,
																	 out classficationType, out primary, out secondary, out additional);
				PrimaryPrice.Set(primaryPrice);
				PeriodClassfication.Set(classficationType.ToString());
				// The lists are replaced, not merged, so only the last processed bar's levels are
				// kept.
				_primaryPrices = primary;
				_sercondaryPrices = secondary;
				_additionalPrices = additional;
			}
		}

		protected override void OnStartUp()
		{
			// Registration happens only at panel 1 or below, and Plot acts only above panel 1, so
			// just one of the two drawing paths is active.
			if (this.AttachToBars && this.PanelUI <= 1)
			{
				var barsType = this.Bars.BarsType as TORDETORBarsType;
				if (barsType != null)
				{
					// Reads the public properties, not the fields. The values are taken once at
					// startup, so later edits reach this path only if the indicator starts again.
					barsType.TORDETORLogicObject.AddVolumeCluster(VolumeClusterAverage, ResponsiveValue, InitiatingValue, VolumeClusterColors, ShowSecondaryColor, ShowAdditionalColor, ShowPeriodClassification, UseGradientColor);
				}
			}
		}

		protected override void OnTermination()
		{
			// The removal call does not check AttachToBars or the panel, so it also runs when
			// nothing was registered.
			var barsType = this.Bars.BarsType as TORDETORBarsType;
			if (barsType != null)
			{
				barsType.TORDETORLogicObject.RemoveVolumeCluster();
			}
		}

		public override void Plot(Graphics graphics, Rectangle bounds, double min, double max)
		{
			// Draws only in a separate panel, and only once candles exist. At panel 1 or below,
			// this method draws nothing.
			if ((ChartControl != null) && (Bars != null) && (PanelUI > 1))
			{
				var barsType = Bars.BarsType as TORDETORBarsType;
				if ((barsType != null) && (barsType.TORDETORLogicObject.Candles.Count > 0))
				{
					barsType.TORDETORLogicObject.PlotVolumeCluster(this, ChartControl, graphics, VolumeClusterAverage, _responsiveValue, _initiatingValue, _volumeClusterColors, ShowSecondaryColor, ShowAdditionalColor, ShowPeriodClassification, UseGradientColor);
				}
			}
		}

		#endregion

		#region ToString

		/// <summary>
		/// Returns a fixed label whatever the settings.
		/// </summary>
		public override string ToString()
		{
			return "TORDETOR/VCA ";
		}
		#endregion
	}
}
