/*
 * Checks TORDETOR volume profiles by their pixels. Rows paints the chart, samples one x at each
 * price's y, and Hue turns each pixel into a letter, so a whole profile becomes a string such as
 * RRGRBB. Each colour is fixed to one role: blue profile, red value area, lime POC, black VWAP.
 * That way each letter names a role. The VPA tests act as a user would, pressing toolbar items and
 * raising the chart's protected mouse handlers by reflection. The CPA tests either add the
 * indicator to a built chart or build minute bars with CpaOnMinuteBars. The last two tests check
 * the settings' converter names and their XmlSerializer round-trip.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using NinjaTrader.TORDETOR;
using Xunit;

namespace TORDETOR.Tests
{
	public class ProfileTests
	{
		// after the seed tick, volume 10 a tick: 4500.25 x1, 4500.5 x3, 4500.75 x6 (POC), 4501 x3, 4501.25 x1, 4501.5 x4 (+1 live):
		// value area (70 %) 4500.25 - 4501, VWAP 4500.92 rounded to 4501
		private static readonly double[] KnownProfile =
		{
			4500, 4500.25, 4500.5, 4500.5, 4500.5, 4500.75, 4500.75, 4500.75, 4500.75, 4500.75, 4500.75,
			4501, 4501, 4501, 4501.25, 4501.5, 4501.5, 4501.5, 4501.5
		};

		/// <summary>The colour a profile row has at a pixel: the strongest channel of a pure colour blended over white.</summary>
		private static char Hue(Bitmap bitmap, int x, int y)
		{
			// Example: a pixel near (128, 128, 255) reads B, white reads -, and only a dark pixel
			// reads K.
			Color c = bitmap.GetPixel(x, y);
			// A channel must beat both others by more than 20, so greys and near-whites fall
			// through to the last line.
			if (c.R > c.G + 20 && c.R > c.B + 20) return 'R';
			if (c.G > c.R + 20 && c.G > c.B + 20) return 'G';
			if (c.B > c.R + 20 && c.B > c.G + 20) return 'B';
			// A channel sum under 150 counts as black, so a blended black line still reads K.
			return c.R + c.G + c.B < 150 ? 'K' : '-';
		}

		/// <summary>The hue at x of each price's row (a little below the price, off its lines) or, for lines, right at the price.</summary>
		private static string Rows(ChartControl chart, int x, bool lines, params double[] prices)
		{
			// Each call paints afresh, so the rows reflect every click and tick made so far.
			Bitmap bitmap = TestChart.Paint(chart);
			string rows = "";
			foreach (double price in prices)
				rows += Hue(bitmap, x, chart.GetYByValue(chart.Bars, price) + (lines ? 0 : 2));
			return rows;
		}

		/// <summary>What WinForms does for a real mouse event on the control.</summary>
		private static void Raise(Control control, string method, EventArgs e)
		{
			// OnMouseClick, OnMouseUp and OnClick are protected, so they are looked up as
			// non-public instance methods of Control and invoked with the given event args.
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}

		private static void ClickBars(ChartControl chart, params int[] barIndexes)
		{
			foreach (int index in barIndexes)
			{
				// Painting before each click makes GetXByBarIdx read a layout that has actually
				// been drawn.
				TestChart.Paint(chart);
				// y 300 is the middle of the 600-pixel chart; only x picks the bar.
				Raise(chart.ChartPanel, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, chart.GetXByBarIdx(chart.Bars, index), 300, 0));
			}
		}

		private static ToolStripItem Tool(ChartControl chart, string name)
		{
			// The item indexer returns null for a name that is not there, which the no-ninja test
			// relies on.
			return ((ToolStrip)chart.Controls["tsrTool"]).Items[name];
		}

		private static TORDETORVolumeProfile Vpa()
		{
			return new TORDETORVolumeProfile { VolumeProfileColor = Color.Blue, VolumeAreaColor = Color.Red, VPOCColor = Color.Lime, VWAPLine = new Pen(Color.Black, 2) };
		}

		// after the seed tick: 4500.25 x1, 4500.5 x3, 4501 x4 (POC), 4501.5 x1 (+1 live), nothing traded at 4500.75 and 4501.25:
		// the value area grows over the empty levels to the top; VWAP 4500.81 rounded to 4500.75
		private static readonly double[] GappedProfile = { 4500, 4500.25, 4500.5, 4500.5, 4500.5, 4501, 4501, 4501, 4501, 4501.5 };

		private static TORDETORCompositeProfile Cpa(LiveProfile liveProfiles)
		{
			// With peak/valley labels and lines off, the sampled pixels carry only profile colours
			// and the VWAP line.
			return new TORDETORCompositeProfile
			{
				LiveProfiles = liveProfiles, Alignment = Alignment.LeftToRight, VolumeProfileColor = Color.Blue, VolumeAreaColor = Color.Red,
				ShowVWAPLine = true, VWAPColor = Color.Black, PeakValleyShowPriceLabel = false, PeakValleyShowPriceLines = false
			};
		}

		/// <summary>The CPA started on a minute chart of the ticks (minute of the session, price, volume), its 1-minute series fed the same; x of the session's start.</summary>
		private static ChartControl CpaOnMinuteBars(TORDETORCompositeProfile cpa, out int sessionX, params (int minute, double price, long volume)[] ticks)
		{
			MasterInstrument master = new MasterInstrument("ES", InstrumentType.Future, 0.25, 50);
			Bars bars = new Bars(new Instrument(master, new DateTime(2027, 3, 19)), new Period(PeriodType.Minute, 1), new Session(new TimeSpan(9, 30, 0), new TimeSpan(16, 15, 0)),
				new MinuteBarsType(), new CandleStyle(), TestChart.Day.Date, TestChart.Day.Date.AddDays(1));
			ChartControl chart = new ChartControl(bars) { Size = new Size(1200, 600), BarSpace = 40 };
			foreach (var tick in ticks)
			{
				// Each tick goes into the main bars and the chart's added series at the same time
				// and volume, with false here against true for the live tick in the session test.
				bars.BarsType.Add(bars, tick.price, tick.price, tick.price, tick.price, TestChart.Day.AddMinutes(tick.minute), tick.volume, false);
				chart.AddTickToAddedSeries(tick.price, TestChart.Day.AddMinutes(tick.minute), tick.volume, false);
			}
			chart.AddIndicator(cpa);
			chart.StartIndicators();
			TestChart.Paint(chart);
			// Five pixels right of the session's 9:30 start, inside the first bar's slot given
			// BarSpace 40.
			sessionX = chart.GetXByTime(TestChart.Day.Date.AddHours(9.5)) + 5;
			return chart;
		}

		[Fact]
		public void VpaSelectionToTheLastBarDrawsItsProfileAcrossTheChart()
		{
			Bars bars = TestChart.NewBars(4);
			TORDETORVolumeProfile vpa = Vpa();
			vpa.LiveAlignment = LiveAlignment.LeftToRight;
			ChartControl chart = TestChart.Build(bars, KnownProfile, new TORDETORDataClassification(), vpa);

			// Arms the first VPA tool; the next two clicks mark the first and last bar of the
			// range.
			Tool(chart, "btnVPA1").PerformClick();
			ClickBars(chart, 0, bars.Count - 1);

			// A range ending on the last bar is dynamic, and the tool unchecks once the selection
			// is made.
			Assert.True(vpa.VolumeProfileDataCollection[0].IsDynamic);
			Assert.False(((ToolStripButton)Tool(chart, "btnVPA1")).Checked);
			// rows from the chart's left edge: value area red, POC lime, the rest blue; the VWAP line crosses the chart
			Assert.Equal("RRGRBB", Rows(chart, 10, false, 4500.25, 4500.5, 4500.75, 4501, 4501.25, 4501.5));
			// Sampled on the price lines: only 4501, the rounded VWAP, is black.
			Assert.Equal("-K-", Rows(chart, 200, true, 4500.75, 4501, 4501.25));
		}

		[Fact]
		public void VpaProfileIsResizedByItsHandleHiddenByShowHideAndRemovedByX()
		{
			Bars bars = TestChart.NewBars(4);
			TORDETORVolumeProfile vpa = Vpa();
			vpa.DisplayShowHideToggle = true;
			ChartControl chart = TestChart.Build(bars, KnownProfile, new TORDETORDataClassification(), vpa);
			// down eight ticks, then up four: a second candle, so a range of the first is not the live one
			for (int i = 1; i <= 12; i++)
				TestChart.Live(chart, 0, 0, 4501.5 - (i <= 8 ? i : 16 - i) * 0.25, 1, TestChart.Day.AddMinutes(i));
			Assert.Equal(2, bars.Count);
			Tool(chart, "btnVPA1").PerformClick();
			// Both clicks land on bar 0, a one-bar range of the first candle, which is not the
			// last bar, so the profile is not dynamic.
			ClickBars(chart, 0, 0);
			TORDETORVolumeProfileChart profile = vpa.VolumeProfileDataCollection[0];
			Assert.Equal(new[] { 0, 0 }, new[] { profile.FromIndex, profile.ToIndex });
			Assert.False(profile.IsDynamic);
			TestChart.Paint(chart);
			// The right drag handle is a Button placed on the chart panel when the profile paints.
			Assert.True(chart.ChartPanel.Controls.Contains(profile.RightDragButton));

			Button handle = profile.RightDragButton;
			// The MouseUp x is relative to the handle, so bar 1's chart x minus the handle's left
			// edge drops it on bar 1, the last bar, which makes the range dynamic.
			Raise(handle, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, chart.GetXByBarIdx(bars, 1) - handle.Location.X, 3, 0));
			Assert.Equal(1, profile.ToIndex);
			Assert.True(profile.IsDynamic);

			Tool(chart, "btnShowHide1").PerformClick();
			// While the profiles are hidden, the VPA tool is disabled.
			Assert.False(Tool(chart, "btnVPA1").Enabled);
			Bitmap hidden = TestChart.Paint(chart);
			Tool(chart, "btnShowHide1").PerformClick();
			// Once shown again, the chart has more pure black pixels than while hidden: the
			// profile's 2-pixel black VWAP line is back.
			Assert.True(TestChart.CountPixels(TestChart.Paint(chart), c => c.ToArgb() == Color.Black.ToArgb()) > TestChart.CountPixels(hidden, c => c.ToArgb() == Color.Black.ToArgb()));

			// The X button's click deletes the profile and takes its controls off the panel.
			Raise(profile.CloseButton, "OnClick", EventArgs.Empty);
			Assert.Empty(vpa.VolumeProfileDataCollection);
			Assert.False(chart.ChartPanel.Controls.Contains(profile.CloseButton));
		}

		[Fact]
		public void VpaSelectionClickedFromRightOfTheLastBarLeftwardsReachesTheLastBar()
		{
			Bars bars = TestChart.NewBars(4);
			TORDETORVolumeProfile vpa = Vpa();
			vpa.LiveAlignment = LiveAlignment.LeftToRight;
			ChartControl chart = TestChart.Build(bars, KnownProfile, new TORDETORDataClassification(), vpa);

			Tool(chart, "btnVPA1").PerformClick();
			// The first click lies two bars past the last one; the range still ends on the last
			// bar, not beyond it.
			ClickBars(chart, bars.Count + 1, 0);

			Assert.Equal(bars.Count - 1, vpa.VolumeProfileDataCollection[0].ToIndex);
			Assert.Equal("K", Rows(chart, 200, true, 4501));
		}

		[Fact]
		public void VpaValueAreaReachingTheTopPastEmptyLevelsStillDrawsItsLines()
		{
			Bars bars = TestChart.NewBars(4);
			TORDETORVolumeProfile vpa = Vpa();
			vpa.LiveAlignment = LiveAlignment.LeftToRight;
			ChartControl chart = TestChart.Build(bars, GappedProfile, new TORDETORDataClassification(), vpa);

			Tool(chart, "btnVPA1").PerformClick();
			ClickBars(chart, 0, bars.Count - 1);

			// GappedProfile's VWAP rounds to 4500.75, a level where nothing traded, yet its line
			// must still be drawn there.
			Assert.Equal("K", Rows(chart, 200, true, 4500.75));
		}

		[Fact]
		public void VpaWithoutNinjaLogsItsWarningAndStaysIdle()
		{
			string warning = null;
			// Only messages mentioning VPA are kept, so other log lines written during the build
			// are ignored.
			EventHandler<LogEventArgs> logged = (sender, e) => { if (e.Message.Contains("VPA")) warning = e.Message; };
			LogEventArgs.Logged += logged;
			try
			{
				// Built without TORDETORDataClassification: the VPA logs its start-up warning and
				// adds no VPA tool, so Tool returns null.
				ChartControl chart = TestChart.Build(TestChart.NewBars(4), KnownProfile, new TORDETORVolumeProfile());
				Assert.Equal("On VPA start up ninja not found", warning);
				Assert.Null(Tool(chart, "btnVPA1"));
			}
			finally
			{
				// Logged is static, so the handler is removed even when an assertion fails,
				// keeping it out of later tests.
				LogEventArgs.Logged -= logged;
			}
		}

		[Fact]
		public void CpaFullChartProfileComesFromTheCandlesAndLiveTicksExtendIt()
		{
			Bars bars = TestChart.NewBars(4);
			ChartControl chart = TestChart.Build(bars, KnownProfile, new TORDETORDataClassification());
			TORDETORCompositeProfile cpa = new TORDETORCompositeProfile
			{
				Alignment = Alignment.LeftToRight, VolumeProfileColor = Color.Blue, VolumeAreaColor = Color.Red, ShowVPOC = true, VPOCColor = Color.Lime,
				ShowVWAPLine = true, VWAPColor = Color.Black, PeakValleyShowPriceLabel = false, PeakValleyShowPriceLines = false
			};
			// as a user adds it to the running chart: the candles are there
			chart.AddIndicator(cpa);

			// x 3 is at the left edge, where a left-to-right full-chart profile starts; it shows
			// the same RRGRBB as the VPA over the same ticks.
			Assert.Equal("RRGRBB", Rows(chart, 3, false, 4500.25, 4500.5, 4500.75, 4501, 4501.25, 4501.5));
			Assert.Equal("-K-", Rows(chart, 200, true, 4500.75, 4501, 4501.25));

			// 4502 is above every traded price, so it has no row yet.
			Assert.Equal("-", Rows(chart, 3, false, 4502));
			// A live tick at 4502 with volume 5 adds a row outside the value area, drawn blue.
			TestChart.Live(chart, 4501.75, 4502, 4502, 5, TestChart.Day.AddMinutes(1));
			Assert.Equal("B", Rows(chart, 3, false, 4502));
		}

		[Fact]
		public void CpaOnMinuteBarsDrawsEachSessionFromItsAddedSeries()
		{
			MasterInstrument master = new MasterInstrument("ES", InstrumentType.Future, 0.25, 50);
			DateTime day1 = TestChart.Day.AddHours(5), day2 = TestChart.Day.AddDays(1);
			Bars bars = new Bars(new Instrument(master, new DateTime(2027, 3, 19)), new Period(PeriodType.Minute, 1), new Session(new TimeSpan(9, 30, 0), new TimeSpan(16, 15, 0)),
				new MinuteBarsType(), new CandleStyle(), day1.Date, day2.Date.AddDays(1));
			ChartControl chart = new ChartControl(bars) { Size = new Size(1200, 600), BarSpace = 40 };
			for (int i = 0; i < 12; i++)
			{
				DateTime time = (i < 6 ? day1 : day2).AddMinutes(i);
				// i = 0 gives 4499; i from 1 to 5 alternates 4500.25 and 4500 on day1; i from 6 to
				// 10 alternates 4505 and 4505.25 on day2; i = 11 gives 4506, all at volume 10.
				double price = i == 0 ? 4499 : i == 11 ? 4506 : (i < 6 ? 4500 : 4505) + (i % 2) * 0.25;
				bars.BarsType.Add(bars, price, price, price, price, time, 10, false);
				chart.AddTickToAddedSeries(price, time, 10, false);
			}
			TORDETORCompositeProfile cpa = new TORDETORCompositeProfile
			{
				LiveProfiles = LiveProfile.Session, Alignment = Alignment.LeftToRight, VolumeProfileColor = Color.Blue, VolumeAreaColor = Color.Red,
				PeakValleyShowPriceLabel = false, PeakValleyShowPriceLines = false
			};
			chart.AddIndicator(cpa);
			chart.StartIndicators();
			TestChart.Paint(chart);

			int yesterday = chart.GetXByTime(day1.Date.AddHours(9.5)) + 5, today = chart.GetXByTime(day2.Date.AddHours(9.5)) + 5;
			// each session's value area (70 %): the POC and the next row, 4500 - 4500.25 and 4505 - 4505.25
			Assert.Equal("RR-", Rows(chart, yesterday, false, 4500, 4500.25, 4505));
			Assert.Equal("-RRB", Rows(chart, today, false, 4500, 4505, 4505.25, 4506));
			// Nothing has traded at 4504 today yet.
			Assert.Equal("-", Rows(chart, today, false, 4504));

			// The live tick reaches the chart's market data and both series, this time flagged
			// true.
			chart.OnMarketData(new MarketDataEventArgs(MarketDataType.Last, 4504, 10, day2.AddMinutes(20)));
			bars.BarsType.Add(bars, 4504, 4504, 4504, 4504, day2.AddMinutes(20), 10, true);
			chart.AddTickToAddedSeries(4504, day2.AddMinutes(20), 10, true);
			TestChart.Paint(chart);
			// x is read again after this paint rather than reusing today's earlier value.
			Assert.Equal("B", Rows(chart, chart.GetXByTime(day2.Date.AddHours(9.5)) + 5, false, 4504));
		}

		[Fact]
		public void CpaFullChartValueAreaReachingTheTopPastEmptyLevelsStillDrawsItsLines()
		{
			ChartControl chart = TestChart.Build(TestChart.NewBars(4), GappedProfile, new TORDETORDataClassification());
			chart.AddIndicator(Cpa(LiveProfile.FullChart));

			Assert.Equal("K", Rows(chart, 200, true, 4500.75));
		}

		[Fact]
		public void CpaSessionValueAreaReachingTheTopPastEmptyLevelsStillDrawsItsLines()
		{
			int x;
			// the gapped profile, one minute bar a level
			ChartControl chart = CpaOnMinuteBars(Cpa(LiveProfile.Session), out x, (0, 4500.25, 10), (1, 4500.5, 30), (2, 4501, 40), (3, 4501.5, 11));

			// VWAP (10 x 4500.25 + 30 x 4500.5 + 40 x 4501 + 11 x 4501.5) / 91 is about 4500.81
			// and rounds to 4500.75, where no tick traded; sampled 100 pixels right of the session
			// start.
			Assert.Equal("K", Rows(chart, x + 100, true, 4500.75));
		}

		[Fact]
		public void CpaFullChartSpreadsAMinuteBarsVolumeOverAllItsLevels()
		{
			int x;
			// one bar from 4500 to 4500.5, volume 30: 10 at each of its three levels
			ChartControl chart = CpaOnMinuteBars(Cpa(LiveProfile.FullChart), out x, (0, 4500, 10), (0, 4500.5, 20));

			// Each level holds 10 of 30; two levels make only 20, under 70 % (21), so all three
			// levels fall in the value area and both sampled rows read R.
			Assert.Equal("RR", Rows(chart, 3, false, 4500.25, 4500.5));
		}

		[Fact]
		public void CpaSessionSpreadsAMinuteBarsVolumeOverAllItsLevels()
		{
			int x;
			ChartControl chart = CpaOnMinuteBars(Cpa(LiveProfile.Session), out x, (0, 4500, 10), (0, 4500.5, 20));

			// Same bar and volumes, sampled at the session's start instead of the chart's left
			// edge.
			Assert.Equal("RR", Rows(chart, x, false, 4500.25, 4500.5));
		}

		[Fact]
		public void ProfileSettingsShowTheirConvertersNames()
		{
			// Reads the properties the way a property grid does, so each property's Converter is
			// the one shown to users.
			PropertyDescriptorCollection cpa = TypeDescriptor.GetProperties(new TORDETORCompositeProfile());
			PropertyDescriptorCollection vpa = TypeDescriptor.GetProperties(new TORDETORVolumeProfile());

			Assert.Equal("Session", cpa["LiveProfiles"].Converter.ConvertToString(LiveProfile.Session));
			Assert.Equal(LiveProfile.Session, cpa["LiveProfiles"].Converter.ConvertFromString("Session"));
			// The display text with a space, Full Chart, maps back to LiveProfile.FullChart.
			Assert.Equal(LiveProfile.FullChart, cpa["LiveProfiles"].Converter.ConvertFromString("Full Chart"));
			Assert.Equal("Right to Left", cpa["Alignment"].Converter.ConvertToString(Alignment.RightToLeft));
			Assert.Equal(Alignment.LeftToRight, vpa["Alignment"].Converter.ConvertFromString("Left to Right"));
			Assert.Equal("None", vpa["LiveAlignment"].Converter.ConvertToString(LiveAlignment.None));
			Assert.Equal(LiveAlignment.RightToLeft, vpa["LiveAlignment"].Converter.ConvertFromString("Right to Left"));
		}

		[Fact]
		public void SavedProfileSettingsKeepTheirStoredNamesAndLoadBack()
		{
			// NinjaTrader saves an indicator's settings with the XmlSerializer: workspaces saved before keep loading
			XmlSerializer cpaSerializer = new XmlSerializer(typeof(TORDETORCompositeProfile));
			StringWriter cpaXml = new StringWriter();
			cpaSerializer.Serialize(cpaXml, new TORDETORCompositeProfile { ShowVAHLine = true, ShowVALLine = true, VWAPColor = Color.Black, VPOCColor = Color.Lime });
			// The two line flags are stored under Boolean_0 and Boolean_1, and both must load back
			// as true.
			Assert.Contains("<Boolean_0>true</Boolean_0>", cpaXml.ToString());
			Assert.Contains("<Boolean_1>true</Boolean_1>", cpaXml.ToString());
			TORDETORCompositeProfile cpa = (TORDETORCompositeProfile)cpaSerializer.Deserialize(new StringReader(cpaXml.ToString()));
			Assert.True(cpa.ShowVAHLine);
			Assert.True(cpa.ShowVALLine);
			// Colours are compared through ToArgb, because Color equality also compares names, and
			// a known colour such as Black does not equal an ARGB-built colour with the same
			// value.
			Assert.Equal(Color.Black.ToArgb(), cpa.VWAPColor.ToArgb());
			Assert.Equal(Color.Lime.ToArgb(), cpa.VPOCColor.ToArgb());

			XmlSerializer vpaSerializer = new XmlSerializer(typeof(TORDETORVolumeProfile));
			StringWriter vpaXml = new StringWriter();
			vpaSerializer.Serialize(vpaXml, new TORDETORVolumeProfile { VPOCColor = Color.Lime });
			TORDETORVolumeProfile vpa = (TORDETORVolumeProfile)vpaSerializer.Deserialize(new StringReader(vpaXml.ToString()));
			Assert.Equal(Color.Lime.ToArgb(), vpa.VPOCColor.ToArgb());
		}
	}
}
