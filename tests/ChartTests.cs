/*
 * Drives the TORDETOR bars type and its data classification indicator through a test chart. Each
 * test builds bars from a tick history with TestChart.Build and may feed live ticks with
 * TestChart.Live. It then reads the candle model through the bars type's logic object, the
 * indicator's own state or the painted chart. Most tests share ProbeUpThenRotation, whose history
 * closes one probe candle and leaves a second open at 4500.75 for the live ticks to fill. Paints
 * are checked by counting pixels of one exact colour, or pixels that differ between two paints.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using NinjaTrader.TORDETOR;
using Xunit;

namespace TORDETOR.Tests
{
	public class ChartTests
	{
		// up six ticks from 4500.25 (the first tick only seeds the guessed bid/ask), then back four ticks
		private static readonly double[] ProbeUpThenRotation =
			{ 4500, 4500.25, 4500.5, 4500.75, 4501, 4501.25, 4501.5, 4501.75, 4501.5, 4501.25, 4501, 4500.75 };

		/// <summary>
		/// The candle model lives on the bars type, so the bars' type is cast to reach it; bars
		/// built on another bars type would throw InvalidCastException here.
		/// </summary>
		private static TORDETORLogic Logic(Bars bars)
		{
			return ((TORDETORBarsType)bars.BarsType).TORDETORLogicObject;
		}

		[Fact]
		public void HistoryTicksBecomeProbeRotationCandles()
		{
			Bars bars = TestChart.NewBars(4);
			TestChart.Build(bars, ProbeUpThenRotation, new TORDETORDataClassification());

			// From the high 4501.75, four ticks back reach 4500.75: the first candle runs 4500.25
			// to 4501.75 and closes at 4501, and the fourth tick back opens the second candle.
			Assert.Equal(2, bars.Count);
			Assert.Equal(new[] { 4500.25, 4501.75, 4500.25, 4501 }, new[] { bars.GetOpen(0), bars.GetHigh(0), bars.GetLow(0), bars.GetClose(0) });
			TORDETORCandle first = Logic(bars).Candles[0];
			Assert.True(first.IsClosed);
			Assert.Equal(TORDETORDirection.Up, first.ProbeDirection);
			Assert.Equal(4500.75, bars.GetOpen(1));
		}

		[Fact]
		public void LiveTicksAreCountedAtBidOrAskAndTicksBetweenAreLeftOut()
		{
			Bars bars = TestChart.NewBars(2);
			ChartControl chart = TestChart.Build(bars, ProbeUpThenRotation, new TORDETORDataClassification());
			DateTime time = TestChart.Day.AddMinutes(5);

			// The arguments are bid, ask, last, volume and time: 7 traded at the bid 4500.75 and 5
			// at the ask 4501 are counted, while 9 at 4500.75 with a 4500.5 bid and 4501 ask is
			// neither, so the rows add up to 7 + 5 = 12.
			TestChart.Live(chart, 4500.75, 4501, 4500.75, 7, time);
			TestChart.Live(chart, 4500.75, 4501, 4501, 5, time.AddSeconds(1));
			TestChart.Live(chart, 4500.5, 4501, 4500.75, 9, time.AddSeconds(2));

			TORDETORCandleRow row = Logic(bars).Candles[1].CandleRows.Single(r => r.PriceScale == 4500.75);
			Assert.Equal(7, row.BidVolume);
			Assert.Equal(5, Logic(bars).Candles[1].CandleRows.Single(r => r.PriceScale == 4501).AskVolume);
			Assert.Equal(12, Logic(bars).Candles[1].CandleRows.Sum(r => r.BidVolume + r.AskVolume));
		}

		[Fact]
		public void GuessedBidAskDividesFuturesVolumeByPointValueOnlyForDataType3()
		{
			// A bid and ask of 0 leave the side to be guessed, and the last at 4500.5 lands on the
			// bid; data type 3 divides 100 by the point value, 50 here, giving 2, while type 4
			// keeps 100.
			foreach (int dataType in new[] { 3, 4 })
			{
				Bars bars = TestChart.NewBars(dataType);
				ChartControl chart = TestChart.Build(bars, ProbeUpThenRotation, new TORDETORDataClassification());
				TestChart.Live(chart, 0, 0, 4500.5, 100, TestChart.Day.AddMinutes(5));

				TORDETORCandleRow row = Logic(bars).Candles[1].CandleRows.Single(r => r.PriceScale == 4500.5);
				Assert.Equal(dataType == 3 ? 2 : 100, row.BidVolume);
			}
		}

		[Fact]
		public void ANewSessionStartsANewCandle()
		{
			Bars bars = TestChart.NewBars(2);
			ChartControl chart = TestChart.Build(bars, ProbeUpThenRotation, new TORDETORDataClassification());

			// A tick twenty minutes before the following Day belongs to another session, so the
			// open candle closes and a third bar starts at that tick's time.
			TestChart.Live(chart, 4500.5, 4500.75, 4500.75, 3, TestChart.Day.AddDays(1).AddMinutes(-20));

			Assert.Equal(3, bars.Count);
			Assert.True(Logic(bars).Candles[1].IsClosed);
			Assert.Equal(TestChart.Day.AddDays(1).AddMinutes(-20), bars.GetTime(2));
		}

		[Fact]
		public void RowsAreClassedByTheirDiagonalRatio()
		{
			Bars bars = TestChart.NewBars(2);
			TORDETORDataClassification ninja = new TORDETORDataClassification();
			ChartControl chart = TestChart.Build(bars, ProbeUpThenRotation, ninja);
			DateTime time = TestChart.Day.AddMinutes(5);

			// 10 at the bid 4500.5, 30 at the ask 4500.75, then 1 more at the bid, so the 4500.5
			// row ends with a bid of 11 against the ask of 30 a tick above.
			TestChart.Live(chart, 4500.5, 4500.75, 4500.5, 10, time);
			TestChart.Live(chart, 4500.5, 4500.75, 4500.75, 30, time.AddSeconds(1));
			TestChart.Live(chart, 4500.5, 4500.75, 4500.5, 1, time.AddSeconds(2));

			// ask 30 over bid 10 one tick below: (30 - 10) / 10 = 2, strong; then bid 11 under ask 30: (11 - 30) / 30, weak
			Assert.Equal(BidAskClassification.Strong, ninja.BarPrice.Single(p => p.Price == 4500.75).AskClassification);
			Assert.Equal(BidAskClassification.Weak, ninja.BarPrice.Single(p => p.Price == 4500.5).BidClassification);
		}

		[Fact]
		public void DataSeriesListsProbeRotationAndDataTypeInThatOrder()
		{
			Bars bars = TestChart.NewBars(2);
			// NinjaTrader orders the grid by the names' leading "\r"s, more first
			string[] names = bars.BarsType.GetProperties(null, bars.Period, null).Cast<PropertyDescriptor>().Select(p => p.DisplayName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
			// The names sort first only because of their leading carriage returns, so trimming
			// them after sorting checks the order and the visible text together.
			Assert.Equal(new[] { "Probe", "Rotation", "Data Type" }, names.Take(3).Select(n => n.TrimStart('\r')));
		}

		[Fact]
		public void StatsLineShowsHowFarTheTickBarIs()
		{
			Bars bars = TestChart.NewBars(4, new TickBarsType());
			// Five ticks per bar, as the test's own comment counts them.
			bars.Period.Value = 5;
			TORDETORDataClassification ninja = new TORDETORDataClassification();
			// six ticks: a bar of five, then one; the first live tick makes two of five, the next three
			ChartControl chart = TestChart.Build(bars, ProbeUpThenRotation.Take(6).ToArray(), ninja);
			ninja.ShowStats = true;
			TestChart.Live(chart, 4501, 4501.25, 4501.25, 1, TestChart.Day.AddMinutes(1));

			// The stats text is reachable only through ChartControl's private _fixedTexts, keyed
			// by name; three of five ticks reads 60 percent.
			var texts = (Dictionary<string, KeyValuePair<string, TextPosition>>)typeof(ChartControl).GetField("_fixedTexts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart);
			Assert.Contains("%Complete: 60", texts["jtRealStats"].Key);
		}

		[Fact]
		public void ChartPaintsFootprintCandlesOrSaysWhatIsMissing()
		{
			// An up candle's body paints green; without the indicator, or on plain tick bars, no
			// body is painted and text in the axis colour appears across the middle instead.
			Func<Color, bool> bodyUp = c => c.ToArgb() == Color.Green.ToArgb();
			Bars bars = TestChart.NewBars(4);
			Assert.True(TestChart.CountPixels(TestChart.Paint(TestChart.Build(bars, ProbeUpThenRotation, new TORDETORDataClassification())), bodyUp) > 0);

			Bars withoutNinja = TestChart.NewBars(4);
			ChartControl plain = TestChart.Build(withoutNinja, ProbeUpThenRotation);
			Assert.Equal(0, TestChart.CountPixels(TestChart.Paint(plain), bodyUp));
			Assert.True(MessagePixels(plain) > 0);

			Bars tickBars = TestChart.NewBars(4, new TickBarsType());
			Assert.True(MessagePixels(TestChart.Build(tickBars, ProbeUpThenRotation)) > 0);
		}

		private static int MessagePixels(ChartControl chart)
		{
			Bitmap bitmap = TestChart.Paint(chart);
			// Only a 20-pixel strip around the vertical centre, limited to the canvas width, is
			// searched, so the axis colour elsewhere on the chart is not counted.
			Bitmap middle = bitmap.Clone(new Rectangle(0, bitmap.Height / 2 - 10, chart.CanvasRight, 20), bitmap.PixelFormat);
			return TestChart.CountPixels(middle, c => c.ToArgb() == chart.AxisColor.ToArgb());
		}

		[Fact]
		public void StructureChartButtonNarrowsTheBarsAndBack()
		{
			Bars bars = TestChart.NewBars(4);
			ChartControl chart = TestChart.Build(bars, ProbeUpThenRotation, new TORDETORDataClassification());
			ToolStripItem button = ((ToolStrip)chart.Controls["tsrTool"]).Items["btnSC"];

			// Each click toggles narrow mode: bar spacing 20 when narrow, 150 when back to normal.
			button.PerformClick();
			Assert.True(Logic(bars).IsNarrowChart);
			Assert.Equal(20, chart.BarSpace);

			button.PerformClick();
			Assert.False(Logic(bars).IsNarrowChart);
			Assert.Equal(150, chart.BarSpace);
		}

		[Fact]
		public void DepthUpdatesDrawAndClearTheHistogram()
		{
			Bars bars = TestChart.NewBars(4);
			ChartControl chart = TestChart.Build(bars, ProbeUpThenRotation, new TORDETORDataClassification());
			Bitmap before = TestChart.Paint(chart);

			// An ask of 300 at 4501 at depth position 0 draws histogram pixels; removing that
			// position must give back a paint identical to the one before.
			chart.OnMarketDepth(new MarketDepthEventArgs(MarketDataType.Ask, Operation.Insert, 0, 4501, 300, TestChart.Day));
			Bitmap inserted = TestChart.Paint(chart);
			chart.OnMarketDepth(new MarketDepthEventArgs(MarketDataType.Ask, Operation.Remove, 0, 4501, 0, TestChart.Day));
			Bitmap removed = TestChart.Paint(chart);

			Assert.True(Differences(before, inserted) > 0);
			Assert.Equal(0, Differences(before, removed));
		}

		[Fact]
		public void HistogramDrawsWithTheColoursSetBeforeTheIndicatorStartsAgain()
		{
			// A colour nothing else paints, with opacity 255 so it is not blended, shows by exact
			// pixel count that a setting made before ReloadIndicator reaches the histogram.
			Color bestOffer = Color.FromArgb(1, 2, 3);
			TORDETORDataClassification ninja = new TORDETORDataClassification();
			ChartControl chart = TestChart.Build(TestChart.NewBars(4), ProbeUpThenRotation, ninja);
			ninja.LevelIILevel1_BestOfferColor = bestOffer;
			ninja.HistogramOpacity = 255;
			chart.ReloadIndicator(ninja);

			chart.OnMarketDepth(new MarketDepthEventArgs(MarketDataType.Ask, Operation.Insert, 0, 4501, 300, TestChart.Day));
			Assert.True(TestChart.CountPixels(TestChart.Paint(chart), c => c.ToArgb() == bestOffer.ToArgb()) > 0);
		}

		[Fact]
		public void TwoNinjasStartedTogetherBuildTheCandlesOnce()
		{
			Bars bars = TestChart.NewBars(4);
			// Two classification indicators on one series still give two bars, so the candles are
			// not built twice.
			TestChart.Build(bars, ProbeUpThenRotation, new TORDETORDataClassification(), new TORDETORDataClassification());

			Assert.Equal(2, bars.Count);
		}

		[Fact]
		public void RemovingASecondNinjaLeavesTheFirstOnesButton()
		{
			ChartControl chart = TestChart.Build(TestChart.NewBars(4), ProbeUpThenRotation, new TORDETORDataClassification());
			TORDETORDataClassification second = new TORDETORDataClassification();
			// A second indicator added after the build; removing it must leave the first one's
			// btnSC on the toolbar.
			chart.AddIndicator(second);

			chart.RemoveIndicator(second);
			Assert.NotNull(((ToolStrip)chart.Controls["tsrTool"]).Items["btnSC"]);
		}

		[Fact]
		public void CandleProfileAreasStayInsideTheCandleWhenItsTopRowHasNoVolume()
		{
			Bars bars = TestChart.NewBars(3);
			// volumes divided by the point value: 4501 x0, 4500.75 x45, 4500.5 and 4500.25 left empty, 4500 x40 (the first tick only seeds)
			TestChart.Build(bars, new[] { 4500.25, 4501, 4500.75, 4500 }, new long[] { 10, 10, 2250, 2000 }, new TORDETORDataClassification());
			TORDETORLogic logic = Logic(bars);
			List<double> primary, clusterArea, valueArea;
			double poc, vwap, vah, val, cah, cal;

			// The cluster and value areas must span only the traded rows, 4500 to 4500.75, and
			// never reach the empty top row 4501.
			logic.CalculateVolumeCluster2(0, 0.25, logic.Candles[0], 70, 70, bars, out primary, out poc, out vwap, out vah, out val, out cah, out cal, out clusterArea, out valueArea);

			Assert.Equal(new[] { 4500, 4500.75, 4500, 4500.75 }, new[] { cal, cah, val, vah });
		}

		[Fact]
		public void SavedColorCodesKeepTheAskNegativeFontSizeUnderItsStoredName()
		{
			// workspaces saved before the size was named hold it as Int32_0
			StringWriter xml = new StringWriter();
			new XmlSerializer(typeof(OFADCColorParameter)).Serialize(xml, new OFADCColorParameter { SizeColor10 = 13 });
			Assert.Contains("<Int32_0>13</Int32_0>", xml.ToString());
			// Reading that XML back must set SizeColor10 again, so the old element name works in
			// both directions.
			OFADCColorParameter loaded = (OFADCColorParameter)new XmlSerializer(typeof(OFADCColorParameter)).Deserialize(new StringReader(xml.ToString()));
			Assert.Equal(13, loaded.SizeColor10);
		}

		/// <summary>
		/// Counts the pixels that differ between two paints of the same size; GetPixel makes it
		/// slow but exact.
		/// </summary>
		private static int Differences(Bitmap a, Bitmap b)
		{
			int count = 0;
			for (int x = 0; x < a.Width; x++)
				for (int y = 0; y < a.Height; y++)
					if (a.GetPixel(x, y) != b.GetPixel(x, y))
						count++;
			return count;
		}
	}
}
