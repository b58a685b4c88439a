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
		Box, CandleStick, Custom9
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
	/// A chart: the "tsrTool" tool strip over a chart panel. It runs its indicators on the bars' events and paints the
	/// bars through the chart style, then each indicator's Plot by ZOrder, with the price axis on the right. As in
	/// NinjaTrader, an indicator whose PanelUI is over 1 is painted in a panel of that number under the price panel,
	/// with the panel's own bounds and min/max.
	/// </summary>
	public class ChartControl : UserControl
	{
		private const int AxisWidth = 70;
		private readonly List<IndicatorBase> _indicators = new List<IndicatorBase>();
		private readonly List<Bars> _addedBars = new List<Bars>();
		private readonly List<Tuple<double, DateTime, long>> _ticks = new List<Tuple<double, DateTime, long>>();
		private readonly Dictionary<string, KeyValuePair<string, TextPosition>> _fixedTexts = new Dictionary<string, KeyValuePair<string, TextPosition>>();
		private Rectangle _bounds;
		private double _min, _max;
		private bool _started;

		public ChartControl(Bars bars)
		{
			Bars = bars;
			BackColor = Color.White;
			AxisColor = Color.Black;
			Font = new Font(FontFamily.GenericSansSerif, 8.25f);
			LabelFormatTick = "HH:mm:ss";
			HorizontalGridLinesPen = new Pen(Color.Gainsboro);
			VerticalGridLines = true;
			BarSpace = Math.Max(8, bars.BarsData.ChartStyle.BarWidthUI);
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
		public int CanvasRight { get { return _bounds.Right; } }
		public int LastBarPainted { get; private set; }
		public int FirstBarPainted { get; private set; }
		/// <summary>How many bars the chart is scrolled back from the last one.</summary>
		public int BarsBack { get; set; }

		public int GetYByValue(Bars bars, double value)
		{
			return _bounds.Y + _bounds.Height - (int)((value - _min) / MaxMinusMin(_max, _min) * _bounds.Height) - 1;
		}

		/// <summary>The y of a value on the indicator's panel; every indicator here draws on the price panel.</summary>
		public int GetYByValue(IndicatorBase indicator, double value)
		{
			return GetYByValue(indicator.Bars, value);
		}

		public int GetXByBarIdx(Bars bars, int barIndex)
		{
			return _bounds.Right - BarSpace / 2 - (LastBarPainted - barIndex) * BarSpace;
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
		public void AddIndicator(IndicatorBase indicator)
		{
			indicator.Bars = Bars;
			indicator.ChartControl = this;
			indicator.SetUp();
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
				// NinjaTrader loads the history of every series before OnStartUp
				foreach (Tuple<double, DateTime, long> tick in _ticks)
					bars.BarsType.Add(bars, tick.Item1, tick.Item1, tick.Item1, tick.Item1, tick.Item2, tick.Item3, false);
				IndicatorBase owner = indicator;
				bars.BarUpdated += (sender, e) => AddedBarUpdate(owner, bars, bars.Count - 1, !e.IsRealtime);
				_addedBars.Add(bars);
				added.Add(bars);
			}
			indicator.StartUp(added.ToArray());
			// then runs the historical bars of all its series through OnBarUpdate, in time order
			foreach (var bar in new[] { Bars }.Concat(added).SelectMany(b => Enumerable.Range(0, b.Count).Select(i => new { Bars = b, Index = i })).OrderBy(b => b.Bars.GetTime(b.Index)).ToList())
				if (bar.Bars == Bars)
				{
					Bars.CurrentBar = bar.Index;
					indicator.BarUpdate(bar.Index, true);
				}
				else
					AddedBarUpdate(indicator, bar.Bars, bar.Index, true);
			foreach (Bars bars in new[] { Bars }.Concat(added))
				bars.CurrentBar = bars.Count - 1;
		}

		/// <summary>OnBarUpdate for an added series: Bars, CurrentBar and Historical are that series' while it runs (BarsInProgress 1).</summary>
		private static void AddedBarUpdate(IndicatorBase owner, Bars bars, int index, bool historical)
		{
			Bars primary = owner.Bars;
			int currentBar = owner.CurrentBar;
			bool wasHistorical = owner.Historical;
			bars.CurrentBar = index;
			owner.Bars = bars;
			owner.BarUpdate(index, historical);
			owner.Bars = primary;
			owner.CurrentBar = currentBar;
			owner.Historical = wasHistorical;
		}

		/// <summary>
		/// What NinjaTrader does when an indicator's changed settings are applied: the indicator is terminated, started
		/// again with them and run over the chart's bars, then goes on with the live data.
		/// </summary>
		public void ReloadIndicator(IndicatorBase indicator)
		{
			indicator.Terminate();
			indicator.StartUp(indicator.BarsArray.Skip(1).ToArray());
			for (int i = 0; i < Bars.Count; i++)
				indicator.BarUpdate(i, true);
		}

		public void RemoveIndicator(IndicatorBase indicator)
		{
			if (_indicators.Remove(indicator))
				indicator.Terminate();
		}

		/// <summary>A tick for the bars series that indicators added (all ticks are kept: a series added later loads them as its history); the primary bars get theirs from the host.</summary>
		public void AddTickToAddedSeries(double price, DateTime time, long volume, bool isRealtime)
		{
			_ticks.Add(Tuple.Create(price, time, volume));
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

		internal void SetFixedText(string tag, string text, TextPosition position)
		{
			_fixedTexts[tag] = new KeyValuePair<string, TextPosition>(text, position);
		}
		#endregion

		#region Painting
		/// <summary>
		/// Paints the whole chart panel into the graphics: bars, indicators, axis. The price panel gets two shares of
		/// the height, each further panel one share under it.
		/// </summary>
		public void PaintChart(Graphics graphics, Rectangle area)
		{
			graphics.Clear(BackColor);
			int[] panels = _indicators.Select(i => i.PanelUI).Where(p => p > 1).Distinct().OrderBy(p => p).ToArray();
			_bounds = new Rectangle(area.X, area.Y, Math.Max(1, area.Width - AxisWidth), Math.Max(1, area.Height * 2 / (panels.Length + 2)));
			int count = Bars.Count;
			LastBarPainted = Math.Max(0, count - 1 - BarsBack);
			FirstBarPainted = Math.Max(0, LastBarPainted - _bounds.Width / Math.Max(1, BarSpace));
			ComputeMinMax(count, 1);
			PaintGrid(graphics);
			ChartStyle chartStyle = Bars.BarsData.ChartStyle;
			chartStyle.PaintBars(this, graphics, Bars, 0, FirstBarPainted, count == 0 ? -1 : LastBarPainted, _bounds, _max, _min);
			foreach (IndicatorBase indicator in Indicators.Where(i => i.PanelUI <= 1).OrderBy(i => i.ZOrder))
				indicator.Plot(graphics, _bounds, _min, _max);
			using (Brush brush = new SolidBrush(AxisColor))
				foreach (KeyValuePair<string, TextPosition> text in _fixedTexts.Values)
					graphics.DrawString(text.Key, Font, brush, _bounds, new StringFormat
						{
							Alignment = text.Value == TextPosition.Center ? StringAlignment.Center : text.Value == TextPosition.BottomRight || text.Value == TextPosition.TopRight ? StringAlignment.Far : StringAlignment.Near,
							LineAlignment = text.Value == TextPosition.Center ? StringAlignment.Center : text.Value == TextPosition.BottomLeft || text.Value == TextPosition.BottomRight ? StringAlignment.Far : StringAlignment.Near
						});
			PaintPanels(graphics, area, panels);
		}

		/// <summary>
		/// Each further panel: a strip under the price panel, its min/max, grid and indicators, clipped to it; then the
		/// price panel's bounds and min/max again, which GetYByValue and GetValueByY use outside painting.
		/// </summary>
		private void PaintPanels(Graphics graphics, Rectangle area, int[] panels)
		{
			Rectangle price = _bounds;
			double min = _min, max = _max;
			int top = price.Bottom, height = panels.Length == 0 ? 0 : (area.Bottom - top) / panels.Length;
			foreach (int panel in panels)
			{
				_bounds = new Rectangle(price.X, top, price.Width, Math.Max(1, height));
				ComputeMinMax(Bars.Count, panel);
				GraphicsState state = graphics.Save();
				graphics.SetClip(new Rectangle(area.X, top, area.Width, _bounds.Height), CombineMode.Intersect);
				using (Brush background = new SolidBrush(BackColor))
					graphics.FillRectangle(background, area.X, top, area.Width, _bounds.Height);
				PaintGrid(graphics);
				foreach (IndicatorBase indicator in Indicators.Where(i => i.PanelUI == panel).OrderBy(i => i.ZOrder))
					indicator.Plot(graphics, _bounds, _min, _max);
				graphics.Restore(state);
				using (Pen separator = new Pen(AxisColor))
					graphics.DrawLine(separator, area.X, top, area.Right, top);
				top += height;
			}
			_bounds = price;
			_min = min;
			_max = max;
		}

		/// <summary>
		/// A panel's min/max over the bars painted: the price panel's from the bars and its auto-scaled indicators,
		/// another panel's from its auto-scaled indicators, or the price panel's when they plot no values.
		/// </summary>
		private void ComputeMinMax(int count, int panel)
		{
			_min = double.MaxValue;
			_max = double.MinValue;
			for (int i = FirstBarPainted; i <= LastBarPainted && i < count; i++)
			{
				if (panel == 1)
				{
					_min = Math.Min(_min, Bars.GetLow(i));
					_max = Math.Max(_max, Bars.GetHigh(i));
				}
				foreach (IndicatorBase indicator in _indicators.Where(x => x.AutoScale && Math.Max(1, x.PanelUI) == panel))
					foreach (DataSeries series in indicator.Values)
						if (series.Get(i) != 0)
						{
							_min = Math.Min(_min, series.Get(i));
							_max = Math.Max(_max, series.Get(i));
						}
			}
			if (_min > _max && panel > 1)
				ComputeMinMax(count, 1);
			if (_min > _max)
			{
				_min = 0;
				_max = 1;
			}
		}

		private void PaintGrid(Graphics graphics)
		{
			double tickSize = Bars.Instrument.MasterInstrument.TickSize;
			double step = tickSize;
			while ((_max - _min) / step > _bounds.Height / 25.0)
				step *= 2;
			using (Brush brush = new SolidBrush(AxisColor))
				for (double price = Math.Ceiling(_min / step) * step; price <= _max; price += step)
				{
					int y = GetYByValue(Bars, price);
					graphics.DrawLine(HorizontalGridLinesPen, _bounds.Left, y, _bounds.Right, y);
					graphics.DrawString(Bars.Instrument.MasterInstrument.FormatPrice(price), Font, brush, _bounds.Right + 4, y - Font.Height / 2);
				}
			if (VerticalGridLines)
				for (int i = FirstBarPainted; i <= LastBarPainted && i < Bars.Count; i++)
				{
					int x = GetXByBarIdx(Bars, i);
					graphics.DrawLine(HorizontalGridLinesPen, x, _bounds.Top, x, _bounds.Bottom);
				}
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
			BarWidth = 3;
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
