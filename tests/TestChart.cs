using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;

// libgdiplus draws text through Pango, which crashes the process when charts paint on several threads at once
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TORDETOR.Tests
{
	/// <summary>Builds a chart as the host does: bars from historical ticks, indicators started, then live ticks.</summary>
	internal static class TestChart
	{
		/// <summary>
		/// Ten o'clock, inside the 9:30-16:15 session every test chart uses; history and live ticks
		/// are timed from it.
		/// </summary>
		public static readonly DateTime Day = new DateTime(2026, 12, 7, 10, 0, 0);

		static TestChart()
		{
			// Runs these types' static constructors before any bars are built, whichever test
			// comes first.
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TORDETORBarsType).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TORDETORChartStyle).TypeHandle);
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(TickBarsType).TypeHandle);
		}

		public static Bars NewBars(int dataType, BarsType barsType = null)
		{
			barsType = barsType ?? new TORDETORBarsType();
			MasterInstrument master = new MasterInstrument("ES", InstrumentType.Future, 0.25, 50);
			Period period = new Period(barsType.PeriodType, 1);
			Bars bars = new Bars(new Instrument(master, new DateTime(2027, 3, 19)), period, new Session(new TimeSpan(9, 30, 0), new TimeSpan(16, 15, 0)),
				barsType, new TORDETORChartStyle(), Day.Date, Day.Date.AddDays(1));
			barsType.ApplyDefaults(bars.BarsData);
			// dataType is written after ApplyDefaults, so it is the last value set on the period.
			period.BasePeriodValue = dataType;
			return bars;
		}

		/// <summary>History ticks (prices, a second apart, volume 10), the indicators started, then the first live tick.</summary>
		public static ChartControl Build(Bars bars, double[] history, params IndicatorBase[] indicators)
		{
			// Every history tick gets volume 10.
			return Build(bars, history, history.Select(p => 10L).ToArray(), indicators);
		}

		/// <summary>History ticks (prices a second apart, with their volumes), the indicators started, then the first live tick.</summary>
		public static ChartControl Build(Bars bars, double[] history, long[] volumes, params IndicatorBase[] indicators)
		{
			DateTime time = Day;
			// volumes needs at least as many entries as history. The first tick lands one second
			// after Day.
			for (int i = 0; i < history.Length; i++)
				bars.BarsType.Add(bars, history[i], history[i], history[i], history[i], time = time.AddSeconds(1), volumes[i], false);
			ChartControl chart = new ChartControl(bars) { Size = new Size(1200, 600) };
			foreach (IndicatorBase indicator in indicators)
				chart.AddIndicator(indicator);
			chart.StartIndicators();
			// An empty history throws IndexOutOfRangeException here.
			double last = history[history.Length - 1];
			// Bid sits one tick under the last price, ask and last at it, volume 1: this is the
			// "+1 live" in the profile comments.
			Live(chart, last - 0.25, last, last, 1, time.AddSeconds(1));
			// TORDETOR/Ninja replays the history on its own thread; live ticks count once it has finished
			TORDETORBarsType tordetor = bars.BarsType as TORDETORBarsType;
			FieldInfo processed = typeof(TORDETORBarsType).GetField("_isHistoricalProcessed", BindingFlags.NonPublic | BindingFlags.Instance);
			// At most 50 waits of 100 ms, five seconds, and only for TORDETORBarsType charts with
			// indicators. On timeout the chart is returned anyway. The private field is read by
			// name, so renaming it makes GetValue throw.
			for (int wait = 0; tordetor != null && indicators.Length > 0 && wait < 50 && !(bool)processed.GetValue(tordetor); wait++)
				Thread.Sleep(100);
			return chart;
		}

		/// <summary>A live tick as NinjaTrader hands it on: Bid, Ask and Last to the indicators, then the tick to the bars type.</summary>
		public static void Live(ChartControl chart, double bid, double ask, double last, long volume, DateTime time)
		{
			chart.OnMarketData(new MarketDataEventArgs(MarketDataType.Bid, bid, 0, time));
			chart.OnMarketData(new MarketDataEventArgs(MarketDataType.Ask, ask, 0, time));
			chart.OnMarketData(new MarketDataEventArgs(MarketDataType.Last, last, volume, time));
			chart.Bars.BarsType.Add(chart.Bars, last, last, last, last, time, volume, true);
		}

		public static Bitmap Paint(ChartControl chart)
		{
			Bitmap bitmap = new Bitmap(chart.Width, chart.Height);
			using (Graphics graphics = Graphics.FromImage(bitmap))
				chart.PaintChart(graphics, new Rectangle(Point.Empty, bitmap.Size));
			return bitmap;
		}

		// with one panel under it, the price panel has two thirds of the chart's height
		public static Rectangle PricePanel(ChartControl chart) { return new Rectangle(0, 0, chart.Width, chart.Height * 2 / 3); }
		/// <summary>
		/// The second panel takes the rest of the height, so the two panels cover every row: 600
		/// splits into 400 and 200, 601 into 400 and 201.
		/// </summary>
		public static Rectangle PanelTwo(ChartControl chart) { return new Rectangle(0, chart.Height * 2 / 3, chart.Width, chart.Height - chart.Height * 2 / 3); }

		/// <summary>
		/// The area is clipped to the bitmap. A pixel counts only on an exact ARGB match, alpha
		/// included.
		/// </summary>
		public static int Pixels(Bitmap bitmap, Rectangle area, Color color)
		{
			int count = 0;
			for (int x = Math.Max(0, area.Left); x < Math.Min(bitmap.Width, area.Right); x++)
				for (int y = Math.Max(0, area.Top); y < Math.Min(bitmap.Height, area.Bottom); y++)
					if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
						count++;
			return count;
		}

		public static int CountPixels(Bitmap bitmap, Func<Color, bool> match)
		{
			int count = 0;
			for (int x = 0; x < bitmap.Width; x++)
				for (int y = 0; y < bitmap.Height; y++)
					if (match(bitmap.GetPixel(x, y)))
						count++;
			return count;
		}
	}
}
