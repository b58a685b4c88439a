/*
 * Chart style registered as Custom9, the only style TORDETORBarsType lists as supported. It hands
 * all drawing to the TORDETORLogic of a TORDETORBarsType. For data type 1, each paint also calls
 * SendHistoricalDownloadRequest, which sends a request only once per bars type instance. With any
 * other bars type, it draws a centered message naming the selected type. GetProperties hides the
 * pen, width and color settings from the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.ChartStyle;
using NinjaTrader.Gui.Design;
using NinjaTrader.Indicator;
using NinjaTrader.TORDETOR;
using System.Xml.Serialization;
using NinjaTrader.Gui;

namespace NinjaTrader.Gui.Chart
{
	[Serializable]
	public class TORDETORChartStyle : ChartStyle
	{
		private static bool _isRegistered = ChartStyle.Register(new TORDETORChartStyle());

		private List<TORDETORTickData> _sessionTickData;

		public TORDETORChartStyle()
			: base(ChartStyleType.Custom9)
		{
			DownColor = Color.Red;
			UpColor = Color.Green;
		}

		public override object Clone()
		{
			// Copies the pens and bar width; the SessionTickData list is shared by reference, and
			// colors come from the constructor defaults.
			return new TORDETORChartStyle
				{
					Pen = Globals.Clone(Pen),
					Pen2 = Globals.Clone(Pen2),
					BarWidth = BarWidth,
					SessionTickData = _sessionTickData
				};
		}

		/// <summary>
		/// Returns the string representation of the chart style for display
		/// </summary>        
		public override string DisplayName
		{
			get { return "TORDETOR™ Chart"; }
		}

		public override int GetBarPaintWidth(int barWidth)
		{
			return barWidth;
		}

		public override bool IsTransparent
		{
			get
			{
				// Transparent only when the up, down and pen colors are all transparent.
				return (UpColor == Color.Transparent && DownColor == Color.Transparent &&
						Pen.Color == Color.Transparent);
			}
		}

		// The following method is called when the chart style is displayed in the dialog
		public override PropertyDescriptorCollection GetProperties(PropertyDescriptor propertyDescriptor,
																   ChartStyle chartStyle, Attribute[] attributes)
		{
			// Base class method contains some usefull stuff that we want
			PropertyDescriptorCollection properties = base.GetProperties(propertyDescriptor, chartStyle, attributes);

			// Remove properties that exist in base class -------------------
			properties.Remove(properties.Find("Pen", true));
			properties.Remove(properties.Find("Pen2", true));
			properties.Remove(properties.Find("BarWidthUI", true));
			properties.Remove(properties.Find("UpColor", true));
			properties.Remove(properties.Find("DownColor", true));
			// Return the new collection of properties
			return properties;
		}

		public override void PaintBars(ChartControl chartControl, Graphics graphics, Bars bars, int panelIdx, int fromIdx, 
			int toIdx, Rectangle bounds, double max, double min)
		{
			bars.BarsData.ZOrder = -1;

			var objTORDETORBarsType = bars.BarsType as TORDETORBarsType;
			if (objTORDETORBarsType != null)
			{
				if (bars.BarsData != null && bars.BarsData.Period.BasePeriodValue == 1)
				{
					objTORDETORBarsType.SendHistoricalDownloadRequest(bars);
					// The true flag tells the logic that the bars come from the IQFeed download
					// path; download status and the last historical tick time are passed along.
					objTORDETORBarsType.TORDETORLogicObject.PaintBar(chartControl, graphics, bars, fromIdx, toIdx, bounds, BarWidthUI, true,
					objTORDETORBarsType.IsHistoricalDownloadCompleted, objTORDETORBarsType.LastHistoricalTickTime);
				}
				else
				{
					objTORDETORBarsType.TORDETORLogicObject.PaintBar(chartControl, graphics, bars, fromIdx, toIdx, bounds, BarWidthUI, false,
					objTORDETORBarsType.IsHistoricalDownloadCompleted, objTORDETORBarsType.LastHistoricalTickTime);
				}
			}
			else
			{
				// Fallback text is centered in the panel bounds, and the brush and format are
				// disposed after drawing.
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				Brush brush = new SolidBrush(chartControl.AxisColor);
				string _stText = string.Format("TORDETOR™ Chart Style does not support ({0}) Period Type. Please select (TORDETOR™ Bars) as Period Type", bars.BarsType.DisplayName);
				graphics.DrawString(_stText, chartControl.Font, brush, bounds, sf);
				brush.Dispose();
				sf.Dispose();
			}
		}

		/// <summary>
		/// Excluded from XML serialization and hidden from the property grid.
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		public List<TORDETORTickData> SessionTickData
		{
			get { return _sessionTickData; }
			set { _sessionTickData = value; }
		}

		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
