// Stand-in for NinjaTrader 7 (NinjaTrader.Core.dll), the host program that loads TORDETOR: the chart style base and
// the chart control that holds the bars, runs the indicators and paints them, doing what NinjaTrader does.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Indicator;

namespace NinjaTrader.Gui.Chart
{
	public enum ChartStyleType
	{
		Box, CandleStick, HiLoBars, LineOnClose, OHLC, PointAndFigure, Kagi, OpenClose,
		Custom0, Custom1, Custom2, Custom3, Custom4, Custom5, Custom6, Custom7, Custom8, Custom9
	}

	/// <summary>How a chart paints its bars; NinjaTrader finds the registered styles by their type.</summary>
	public abstract class ChartStyle : ICloneable, IDisposable
	{
		private static readonly List<ChartStyle> _registered = new List<ChartStyle>();

		protected ChartStyle(ChartStyleType chartStyleType)
		{
			ChartStyleType = chartStyleType;
			Pen = new Pen(Color.Black);
			Pen2 = new Pen(Color.Black);
			BarWidth = 2;
		}

		public static bool Register(ChartStyle chartStyle)
		{
			lock (_registered)
			{
				_registered.RemoveAll(c => c.ChartStyleType == chartStyle.ChartStyleType);
				_registered.Add(chartStyle);
			}
			return true;
		}

		public static ChartStyle[] Registered
		{
			get { lock (_registered) return _registered.ToArray(); }
		}

		/// <summary>A new instance of the chart style registered for the type.</summary>
		public static ChartStyle GetNewChartStyle(ChartStyleType chartStyleType)
		{
			lock (_registered)
			{
				ChartStyle chartStyle = _registered.FirstOrDefault(c => c.ChartStyleType == chartStyleType);
				return chartStyle == null ? null : (ChartStyle)chartStyle.Clone();
			}
		}

		[Browsable(false)]
		public ChartStyleType ChartStyleType { get; private set; }
		public Pen Pen { get; set; }
		public Pen Pen2 { get; set; }
		public Color UpColor { get; set; }
		public Color DownColor { get; set; }
		[Browsable(false)]
		public int BarWidth { get; set; }
		[DisplayName("Bar width")]
		public int BarWidthUI { get { return BarWidth; } set { BarWidth = value; } }
		[Browsable(false)]
		public abstract string DisplayName { get; }
		[Browsable(false)]
		public virtual bool IsTransparent { get { return false; } }

		public abstract object Clone();
		public virtual int GetBarPaintWidth(int barWidth) { return barWidth; }

		public virtual PropertyDescriptorCollection GetProperties(PropertyDescriptor propertyDescriptor, ChartStyle chartStyle, Attribute[] attributes)
		{
			return new PropertyDescriptorCollection(TypeDescriptor.GetProperties(chartStyle, attributes).Cast<PropertyDescriptor>().ToArray());
		}

		public abstract void PaintBars(ChartControl chartControl, Graphics graphics, Bars bars, int panelIdx, int fromIdx, int toIdx, Rectangle bounds, double max, double min);

		public virtual void Dispose() { }
	}

	/// <summary>
	/// A chart: the "tsrTool" tool strip over a chart panel. It runs its indicators on the bars' events and paints
	/// them as NinjaTrader does: the height is split into panels, the price panel (1) on top and one strip under it for
	/// each further panel number that an indicator's PanelUI names. Each panel has its own bounds and min/max; the
	/// price panel paints the bars through the chart style, then every panel its indicators' Plot by ZOrder, with the
	/// value axis on the right. GetYByValue and GetValueByY map through the panel being painted, else the price panel.
	/// </summary>
	public class ChartControl : UserControl
	{
		private const int AxisWidth = 70;
		private readonly List<IndicatorBase> _indicators = new List<IndicatorBase>();
		private readonly List<Bars> _addedBars = new List<Bars>();
		private readonly Dictionary<IndicatorBase, Bars[]> _addedBarsOf = new Dictionary<IndicatorBase, Bars[]>();
		private readonly Dictionary<string, FixedText> _fixedTexts = new Dictionary<string, FixedText>();
		private PanelScale _pricePanel = new PanelScale { Number = 1, IsPriceScale = true, Bounds = new Rectangle(0, 0, 1, 1), Max = 1 };
		private PanelScale _panel;
		private bool _started;

		/// <summary>One panel as last painted: its number (1 the price panel), bounds and value range.</summary>
		private class PanelScale
		{
			public int Number;
			public Rectangle Bounds;
			public double Min, Max;
			/// <summary>Whether its axis shows prices: the price panel, or a panel whose indicators plot no values.</summary>
			public bool IsPriceScale;
		}

		private class FixedText
		{
			public string Text;
			public TextPosition Position;
			public int Panel;
		}

		public ChartControl(Bars bars)
		{
			Bars = bars;
			BackColor = Color.White;
			AxisColor = Color.Black;
			Font = new Font(FontFamily.GenericSansSerif, 8.25f);
			LabelFormatTick = "HH:mm:ss";
			HorizontalGridLinesPen = new Pen(Color.Gainsboro);
			VerticalGridLines = true;
			BarSpace = Math.Max(2, bars.BarsData.ChartStyle.BarWidthUI);
			_panel = _pricePanel;
			ChartPanel = new ChartPanel(this) { Dock = DockStyle.Fill };
			Controls.Add(ChartPanel);
			Controls.Add(new ToolStrip { Name = "tsrTool", Dock = DockStyle.Top });
			bars.BarUpdated += (sender, e) => RunBarUpdate(bars, e);
		}

		#region What the add-on reads
		public Bars Bars { get; private set; }
		public Control ChartPanel { get; private set; }
		public Color AxisColor { get; set; }
		public string LabelFormatTick { get; set; }
		public Pen HorizontalGridLinesPen { get; set; }
		public bool VerticalGridLines { get; set; }
		public int BarSpace { get; set; }
		public int BarWidth { get { return Bars.BarsData.ChartStyle.BarWidthUI; } }
		public IndicatorBase[] Indicators { get { return _indicators.ToArray(); } }
		public int CanvasRight { get { return _pricePanel.Bounds.Right; } }
		public int LastBarPainted { get; private set; }
		public int FirstBarPainted { get; private set; }
		/// <summary>How many bars the chart is scrolled back from the last one.</summary>
		public int BarsBack { get; set; }

		public int GetYByValue(Bars bars, double value)
		{
			Rectangle bounds = _panel.Bounds;
			return bounds.Y + bounds.Height - (int)((value - _panel.Min) / MaxMinusMin(_panel.Max, _panel.Min) * bounds.Height) - 1;
		}

		public double GetValueByY(int y)
		{
			Rectangle bounds = _panel.Bounds;
			return _panel.Min + (bounds.Y + bounds.Height - 1 - y) * MaxMinusMin(_panel.Max, _panel.Min) / bounds.Height;
		}

		public int GetXByBarIdx(Bars bars, int barIndex)
		{
			return _pricePanel.Bounds.Right - BarSpace / 2 - (LastBarPainted - barIndex) * BarSpace;
		}

		public int GetXByTime(DateTime time)
		{
			return GetXByBarIdx(Bars, Bars.GetBar(time));
		}

		public double MaxMinusMin(double max, double min)
		{
			return max - min == 0 ? 1 : max - min;
		}
		#endregion

		#region The host's part: indicators and market data
		/// <summary>
		/// Adds an indicator: Initialize runs, and one that is no overlay goes to a new panel under the others unless it
		/// was given a panel (PanelUI, the panel number the user sees; 1 is the price panel).
		/// </summary>
		public void AddIndicator(IndicatorBase indicator)
		{
			indicator.Bars = Bars;
			indicator.ChartControl = this;
			indicator.SetUp();
			if (!indicator.Overlay && indicator.PanelUI <= 1)
				indicator.PanelUI = _indicators.Select(i => i.PanelUI).Concat(new[] { 1 }).Max() + 1;
			_indicators.Add(indicator);
			if (_started)
				StartUp(indicator);
		}

		/// <summary>Starts the indicators once the bars exist: each gets the bars series it added, then OnStartUp.</summary>
		public void StartIndicators()
		{
			_started = true;
			foreach (IndicatorBase indicator in _indicators.ToArray())
				StartUp(indicator);
		}

		private void StartUp(IndicatorBase indicator)
		{
			List<Bars> added = new List<Bars>();
			foreach (Period period in indicator.AddedPeriods)
			{
				Bars bars = new Bars(Bars.Instrument, period, Bars.Session, BarsType.GetNewBarsType(period.Id), Bars.BarsData.ChartStyle, Bars.From, Bars.To);
				IndicatorBase owner = indicator;
				bars.BarUpdated += (sender, e) => { Bars primary = owner.Bars; owner.Bars = bars; owner.BarUpdate(bars.Count - 1, !e.IsRealtime); owner.Bars = primary; };
				_addedBars.Add(bars);
				added.Add(bars);
			}
			_addedBarsOf[indicator] = added.ToArray();
			indicator.StartUp(added.ToArray());
		}

		/// <summary>
		/// What NinjaTrader does when an indicator's settings are applied: the indicator is terminated, started again
		/// with its new settings and run over the chart's bars, then goes on with the live data.
		/// </summary>
		public void ReloadIndicator(IndicatorBase indicator)
		{
			if (!_started || !_indicators.Contains(indicator))
				return;
			indicator.Terminate();
			Bars[] added;
			indicator.StartUp(_addedBarsOf.TryGetValue(indicator, out added) ? added : new Bars[0]);
			for (int i = 0; i < Bars.Count; i++)
				indicator.BarUpdate(i, true);
		}

		public void RemoveIndicator(IndicatorBase indicator)
		{
			if (_indicators.Remove(indicator))
				indicator.Terminate();
		}

		/// <summary>A tick for the bars series that indicators added; the primary bars get theirs from the host.</summary>
		public void AddTickToAddedSeries(double price, DateTime time, long volume, bool isRealtime)
		{
			foreach (Bars bars in _addedBars)
				bars.BarsType.Add(bars, price, price, price, price, time, volume, isRealtime);
		}

		public void OnMarketData(MarketDataEventArgs e)
		{
			foreach (IndicatorBase indicator in Indicators)
				indicator.MarketData(e);
		}

		public void OnMarketDepth(MarketDepthEventArgs e)
		{
			foreach (IndicatorBase indicator in Indicators)
				indicator.MarketDepth(e);
		}

		private void RunBarUpdate(Bars bars, BarUpdateEventArgs e)
		{
			if (!_started)
				return;
			foreach (IndicatorBase indicator in Indicators)
				indicator.BarUpdate(bars.Count - 1, !e.IsRealtime);
			if (e.IsRealtime && IsHandleCreated)
				BeginInvoke((MethodInvoker)ChartPanel.Invalidate);
		}

		/// <summary>A DrawTextFixed text; it is drawn in the given panel.</summary>
		internal void SetFixedText(string tag, string text, TextPosition position, int panel)
		{
			_fixedTexts[tag] = new FixedText { Text = text, Position = position, Panel = panel };
		}
		#endregion

		#region Painting
		/// <summary>The panel numbers in use, 1 first: the price panel and each further PanelUI of an indicator.</summary>
		public int[] PanelNumbers
		{
			get { return new[] { 1 }.Concat(_indicators.Select(PanelOf).Where(p => p > 1).Distinct().OrderBy(p => p)).ToArray(); }
		}

		private static int PanelOf(IndicatorBase indicator)
		{
			return Math.Max(1, indicator.PanelUI);
		}

		/// <summary>The bounds that a panel got when the chart was last painted (empty if it was not painted).</summary>
		public Rectangle GetPanelBounds(int panel)
		{
			PanelScale scale = _panels.FirstOrDefault(p => p.Number == panel);
			return scale == null ? Rectangle.Empty : scale.Bounds;
		}

		private List<PanelScale> _panels = new List<PanelScale>();

		/// <summary>
		/// Paints the whole chart into the graphics: the height is split between the panels (the price panel two
		/// shares, every other panel one), each gets its grid and axis, the price panel the bars, then each indicator's
		/// Plot in its own panel with that panel's bounds and min/max.
		/// </summary>
		public void PaintChart(Graphics graphics, Rectangle area)
		{
			graphics.Clear(BackColor);
			int count = Bars.Count;
			int width = Math.Max(1, area.Width - AxisWidth);
			LastBarPainted = Math.Max(0, count - 1 - BarsBack);
			FirstBarPainted = Math.Max(0, LastBarPainted - width / Math.Max(1, BarSpace));

			int[] numbers = PanelNumbers;
			List<PanelScale> panels = new List<PanelScale>();
			int shares = numbers.Length + 1, top = area.Y;
			for (int k = 0; k < numbers.Length; k++)
			{
				int height = k == numbers.Length - 1 ? area.Bottom - top : area.Height * (k == 0 ? 2 : 1) / shares;
				PanelScale panel = new PanelScale { Number = numbers[k], Bounds = new Rectangle(area.X, top, width, Math.Max(1, height)) };
				ComputeMinMax(panel, count);
				panels.Add(panel);
				top += height;
			}
			_panels = panels;
			_pricePanel = panels[0];

			try
			{
				foreach (PanelScale panel in panels)
				{
					_panel = panel;
					GraphicsState state = graphics.Save();
					graphics.SetClip(new Rectangle(area.X, panel.Bounds.Y, area.Width, panel.Bounds.Height), CombineMode.Intersect);
					PaintGrid(graphics, panel);
					if (panel.Number == 1)
					{
						ChartStyle chartStyle = Bars.BarsData.ChartStyle;
						chartStyle.PaintBars(this, graphics, Bars, 0, FirstBarPainted, count == 0 ? -1 : LastBarPainted, panel.Bounds, panel.Max, panel.Min);
					}
					foreach (IndicatorBase indicator in Indicators.Where(i => PanelOf(i) == panel.Number).OrderBy(i => i.ZOrder))
						indicator.Plot(graphics, panel.Bounds, panel.Min, panel.Max);
					PaintFixedTexts(graphics, panel);
					graphics.Restore(state);
					if (panel.Number != 1)
						using (Pen pen = new Pen(AxisColor))
							graphics.DrawLine(pen, area.X, panel.Bounds.Y, area.Right, panel.Bounds.Y);
				}
			}
			finally
			{
				_panel = _pricePanel;
			}
		}

		private void PaintFixedTexts(Graphics graphics, PanelScale panel)
		{
			using (Brush brush = new SolidBrush(AxisColor))
				foreach (FixedText text in _fixedTexts.Values.Where(t => Math.Max(1, t.Panel) == panel.Number || (panel.Number == 1 && !_panels.Any(p => p.Number == t.Panel))))
					graphics.DrawString(text.Text, Font, brush, panel.Bounds, new StringFormat
						{
							Alignment = text.Position == TextPosition.Center ? StringAlignment.Center : text.Position == TextPosition.BottomRight || text.Position == TextPosition.TopRight ? StringAlignment.Far : StringAlignment.Near,
							LineAlignment = text.Position == TextPosition.Center ? StringAlignment.Center : text.Position == TextPosition.BottomLeft || text.Position == TextPosition.BottomRight ? StringAlignment.Far : StringAlignment.Near
						});
		}

		/// <summary>
		/// A panel's range over the bars painted: the price panel's from the bars' highs and lows and the values of its
		/// auto-scaled indicators; another panel's from its auto-scaled indicators' values, or, when they plot none, from
		/// the bars' prices, the input those indicators are run on.
		/// </summary>
		private void ComputeMinMax(PanelScale panel, int count)
		{
			double min = double.MaxValue, max = double.MinValue;
			IndicatorBase[] scaled = _indicators.Where(x => x.AutoScale && PanelOf(x) == panel.Number).ToArray();
			for (int i = FirstBarPainted; i <= LastBarPainted && i < count; i++)
				foreach (IndicatorBase indicator in scaled)
					foreach (DataSeries series in indicator.Values)
						if (series.Get(i) != 0)
						{
							min = Math.Min(min, series.Get(i));
							max = Math.Max(max, series.Get(i));
						}
			panel.IsPriceScale = panel.Number == 1 || min > max;
			if (panel.IsPriceScale)
				for (int i = FirstBarPainted; i <= LastBarPainted && i < count; i++)
				{
					min = Math.Min(min, Bars.GetLow(i));
					max = Math.Max(max, Bars.GetHigh(i));
				}
			if (min > max)
			{
				min = 0;
				max = 1;
			}
			panel.Min = min;
			panel.Max = max;
		}

		private void PaintGrid(Graphics graphics, PanelScale panel)
		{
			double step = panel.IsPriceScale ? Bars.Instrument.MasterInstrument.TickSize : NiceStep((panel.Max - panel.Min) / Math.Max(1, panel.Bounds.Height / 25.0));
			while ((panel.Max - panel.Min) / step > panel.Bounds.Height / 25.0)
				step *= 2;
			Rectangle bounds = panel.Bounds;
			using (Brush brush = new SolidBrush(AxisColor))
				for (double value = Math.Ceiling(panel.Min / step) * step; value <= panel.Max; value += step)
				{
					int y = GetYByValue(Bars, value);
					graphics.DrawLine(HorizontalGridLinesPen, bounds.Left, y, bounds.Right, y);
					string label = panel.IsPriceScale ? Bars.Instrument.MasterInstrument.FormatPrice(value) : value.ToString("0.##", CultureInfo.CurrentCulture);
					graphics.DrawString(label, Font, brush, bounds.Right + 4, y - Font.Height / 2);
				}
			if (VerticalGridLines)
				for (int i = FirstBarPainted; i <= LastBarPainted && i < Bars.Count; i++)
				{
					int x = GetXByBarIdx(Bars, i);
					graphics.DrawLine(HorizontalGridLinesPen, x, bounds.Top, x, bounds.Bottom);
				}
		}

		/// <summary>1, 2 or 5 times a power of ten, at least the given step.</summary>
		private static double NiceStep(double raw)
		{
			if (raw <= 0 || double.IsNaN(raw) || double.IsInfinity(raw))
				return 1;
			double magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
			foreach (double factor in new[] { 1.0, 2.0, 5.0 })
				if (factor * magnitude >= raw)
					return factor * magnitude;
			return 10 * magnitude;
		}
		#endregion
	}

	/// <summary>The chart's drawing area; the add-on adds its own controls and mouse handlers to it.</summary>
	public class ChartPanel : Panel
	{
		private readonly ChartControl _chartControl;

		public ChartPanel(ChartControl chartControl)
		{
			_chartControl = chartControl;
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			_chartControl.PaintChart(e.Graphics, ClientRectangle);
		}
	}
}

namespace NinjaTrader.Gui.Chart
{
	/// <summary>NinjaTrader's own candlestick style for charts of other bars types.</summary>
	public class CandleStyle : ChartStyle
	{
		private static bool _registered = Register(new CandleStyle());

		public CandleStyle() : base(ChartStyleType.CandleStick)
		{
			UpColor = Color.LimeGreen;
			DownColor = Color.Red;
			BarWidth = 5;
		}

		public override object Clone() { return new CandleStyle { BarWidth = BarWidth }; }
		public override string DisplayName { get { return "Candlestick"; } }

		public override void PaintBars(ChartControl chartControl, Graphics graphics, Bars bars, int panelIdx, int fromIdx, int toIdx, Rectangle bounds, double max, double min)
		{
			for (int i = fromIdx; i <= toIdx; i++)
			{
				int x = chartControl.GetXByBarIdx(bars, i);
				int open = chartControl.GetYByValue(bars, bars.GetOpen(i)), close = chartControl.GetYByValue(bars, bars.GetClose(i));
				graphics.DrawLine(Pen, x, chartControl.GetYByValue(bars, bars.GetHigh(i)), x, chartControl.GetYByValue(bars, bars.GetLow(i)));
				using (Brush brush = new SolidBrush(bars.GetClose(i) >= bars.GetOpen(i) ? UpColor : DownColor))
					graphics.FillRectangle(brush, x - BarWidth, Math.Min(open, close), 2 * BarWidth, Math.Max(1, Math.Abs(open - close)));
			}
		}
	}
}
