/*
 * Volume cluster indicator that does no drawing of its own: it hands its settings to the logic
 * object of a TORDETORBarsType, which draws. There are two paths, chosen by PanelUI. At 1 or
 * below, and with AttachToBars set, OnStartUp registers the settings once through
 * AddVolumeCluster2. Above 1, every Plot call passes the current fields to PlotVolumeCluster2. On
 * any other bars type both paths do nothing. OFAVC2ColorEditor lets the property grid edit the
 * colour parameter through a modal dialog.
 */
#region Using declarations

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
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
	#region PersonalColorEditor

	/// <summary>
	/// Property-grid editor for OFAVC2ColorPrameter. EditValue returns the dialog's ParameterValue
	/// on OK, and the value passed in otherwise.
	/// </summary>
	public class OFAVC2ColorEditor : UITypeEditor
	{
		#region UITypeEditor Overrides

		/// <summary>
		/// Modal makes the grid offer a button that calls EditValue, rather than a drop-down.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (provider != null)
			{
				IWindowsFormsEditorService svc = (IWindowsFormsEditorService) provider.GetService(typeof (IWindowsFormsEditorService));
				if (svc != null)
				{
					// Any other value type, a null provider or a missing editor service returns
					// the value unchanged.
					if (value is OFAVC2ColorPrameter)
					{
						OFAVC2ColorDialog picker = new OFAVC2ColorDialog(value as OFAVC2ColorPrameter);
						if(picker.ShowDialog() == DialogResult.OK)
						{
							// On Cancel the object passed in is returned as is, so the grid
							// records no change.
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

	[Description("TORDETOR™ Volume Cluster Analysis 2 Indicator")]
	public class TORDETORVolumeCluster2 : Indicator
	{
		#region Variables

		/// <summary>
		/// Not serialized and hidden from the grid, so it is true on each new instance unless code
		/// sets it. When it is false, OnStartUp registers nothing with the bars type.
		/// </summary>
		[XmlIgnore()]
		[Browsable(false)]
		public bool AttachToBars = true;

		private int _clusterPercent = 30;
		private OFAVC2ColorPrameter _volumeClusterColors = new OFAVC2ColorPrameter();
		private bool _useGradientColor = true;
		private int _valueAreaPercent = 70;
		private bool _showPOC = true;
		private bool _showCluster = true;
		private bool _showValueArea = true;
		private bool _showVWAP = true;
		private OFAVC2ColorLogic _colorLogic = OFAVC2ColorLogic.None;

		#endregion

		#region Parameters Inputs

		/// <summary>
		/// Any int is accepted, since there is no range check. It reaches AddVolumeCluster2 and
		/// PlotVolumeCluster2 unchanged.
		/// </summary>
		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\r\r\r\r\r\r\r\rCluster Area Percent")]
		[Description("Percent of the candle volume that forms the cluster area")]
		public int ClusterPercent
		{
			get { return _clusterPercent; }
			set { _clusterPercent = value; }
		}

		/// <summary>
		/// The grid stores whatever ParameterValue the editor's dialog returns on OK.
		/// </summary>
		[Editor(typeof(OFAVC2ColorEditor), typeof(UITypeEditor))]
		[Description("Color codes for POC, cluster area, value area and VWAP")]
		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\r\r\r\r\r\r\rColor Codes")]
		public OFAVC2ColorPrameter VolumeClusterColors
		{
			get { return _volumeClusterColors; }
			set { _volumeClusterColors = value; }
		}

		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\r\r\r\r\r\rUse Gradient Color")]
		[Description("Use Gradient Color")]
		public bool UseGradientColor
		{
			get { return _useGradientColor; }
			set { _useGradientColor = value; }
		}

		/// <summary>
		/// Like ClusterPercent, it is passed on without any range check.
		/// </summary>
		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\r\r\r\r\rValue Area Percent")]
		[Description("Percent of the candle volume that forms the value area")]
		public int ValueAreaPercent
		{
			get { return _valueAreaPercent; }
			set { _valueAreaPercent = value; }
		}

		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\r\r\r\rShow POC")]
		[Description("Show POC")]
		public bool ShowPOC
		{
			get { return _showPOC; }
			set { _showPOC = value; }
		}

		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\r\r\rShow Cluster Area")]
		[Description("Show Cluster Area")]
		public bool ShowCluster
		{
			get { return _showCluster; }
			set { _showCluster = value; }
		}

		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\r\rShow Value Area")]
		[Description("Show Value Area")]
		public bool ShowValueArea
		{
			get { return _showValueArea; }
			set { _showValueArea = value; }
		}

		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("\rShow VWAP")]
		[Description("Show VWAP")]
		public bool ShowVWAP
		{
			get { return _showVWAP; }
			set { _showVWAP = value; }
		}

		[GridCategory("Parameters")]
		[Gui.Design.DisplayNameAttribute("Color Logic")]
		[Description("Where the last price stands that colors Buy, Sell or Neutral")]
		public OFAVC2ColorLogic ColorLogic
		{
			get { return _colorLogic; }
			set { _colorLogic = value; }
		}
		#endregion

		#region CBI Functions

		/// <summary>
		/// There are no plots, so the data box, plot configuration and price markers are switched
		/// off. Overlay puts the drawing on the price scale. CalculateOnBarClose false keeps the
		/// indicator updating while a bar forms.
		/// </summary>
		protected override void Initialize()
		{
			Name = " TORDETOR/VCA2";
			this.DisplayInDataBox = false;
			this.CalculateOnBarClose = false;
			this.PlotsConfigurable = false;
			this.PaintPriceMarkers = false;
			this.Overlay = true;
			this.ZOrder = 100;
		}

		protected override void OnStartUp()
		{
			// In this path the settings are read once, here. Changes made later reach the bars
			// type only through Plot, and Plot runs only when PanelUI is above 1.
			if (this.AttachToBars && this.PanelUI <= 1)
			{
				// Any other bars type gives null, and the indicator stays inert.
				var barsType = this.Bars.BarsType as TORDETORBarsType;
				if (barsType != null)
				{
					barsType.TORDETORLogicObject.AddVolumeCluster2(ClusterPercent, VolumeClusterColors, UseGradientColor, ValueAreaPercent, ShowPOC, ShowCluster, ShowValueArea, ShowVWAP, ColorLogic);
				}
			}
		}

		protected override void OnTermination()
		{
			// This runs whatever the panel or AttachToBars value, so RemoveVolumeCluster2 is also
			// called when OnStartUp added nothing.
			var barsType = this.Bars.BarsType as TORDETORBarsType;
			if (barsType != null)
			{
				barsType.TORDETORLogicObject.RemoveVolumeCluster2();
			}
		}

		public override void Plot(Graphics graphics, Rectangle bounds, double min, double max)
		{
			// PanelUI above 1 is the complement of OnStartUp's test. In the other case the bars
			// type draws from the registered settings instead.
			if ((ChartControl != null) && (Bars != null) && (PanelUI > 1))
			{
				var barsType = Bars.BarsType as TORDETORBarsType;
				// With no candles yet, the call is skipped.
				if ((barsType != null) && (barsType.TORDETORLogicObject.Candles.Count > 0))
				{
					// Fields are read on every paint, so grid changes show at the next repaint.
					// UseGradientColor comes later in this argument list than in
					// AddVolumeCluster2's.
					barsType.TORDETORLogicObject.PlotVolumeCluster2(this, ChartControl, graphics, _clusterPercent, _volumeClusterColors, _valueAreaPercent, ShowPOC, ShowCluster, ShowValueArea, ShowVWAP, UseGradientColor, ColorLogic);
				}
			}
		}

		#endregion

		#region ToString

		public override string ToString()
		{
			return "TORDETOR/VCA2 ";
		}
		#endregion
	}
}
