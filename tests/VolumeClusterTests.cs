/*
 * Checks the first volume cluster indicator and its settings. Candles come from ProbeUp or its
 * mirror ProbeDown, and Volumes makes one tick heavy to place the busiest row.
 * CalculateVolumeCluster is then asserted to class the period by that row's distance from the
 * probe's end and to split the cluster into primary, secondary and additional rows. Further tests
 * cover the indicator's series, the spread setters (in code, through the property grid and on XML
 * loading), the converters, painting with marker colours in the price panel or panel two, and the
 * modal Color Codes editors, driven by a Windows Forms timer while their dialog is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using NinjaTrader.TORDETOR;
using Xunit;

namespace TORDETOR.Tests
{
	/// <summary>" TORDETOR/VCA": its classification, settings and converters, on the chart in the price panel or its own, and the "Color Codes" editors.</summary>
	public class VolumeClusterTests
	{
		// Data Type 4 guesses the side from the tick direction: up ticks are at the ask, down ticks at the bid. The first
		// tick seeds the guess; then a probe up of six ticks from 4500.25 to 4501.75 and back four ticks, where the
		// last tick (4500.75) opens the second candle.
		private static readonly double[] ProbeUp =
			{ 4500, 4500.25, 4500.5, 4500.75, 4501, 4501.25, 4501.5, 4501.75, 4501.5, 4501.25, 4501, 4500.75 };

		/// <summary>The same candle upside down: a probe down from 4500.75 to 4499.25, back to 4500.25.</summary>
		private static readonly double[] ProbeDown = ProbeUp.Select(p => 9001 - p).ToArray();

		/// <summary>Volume 10 a tick, the one at the given index heavier.</summary>
		private static long[] Volumes(int heavyIndex, long heavy)
		{
			// Indexes match ProbeUp and so ProbeDown: index 0 is the seed tick and 11 opens the
			// second candle, so only indexes 1 to 10 add to the first candle's rows. Example:
			// Volumes(8, 200) puts 200 on the second 4501.5 tick, and that row sums to 210.
			return ProbeUp.Select((p, i) => i == heavyIndex ? heavy : 10L).ToArray();
		}

		/// <summary>
		/// The logic object kept by the chart's bars type; its Candles are what the history ticks
		/// built.
		/// </summary>
		private static TORDETORLogic Logic(Bars bars)
		{
			return ((TORDETORBarsType)bars.BarsType).TORDETORLogicObject;
		}

		/// <summary>
		/// Two candles are required so that candle 0, the probe, has been closed by the final
		/// 4500.75 tick. Passing the classification indicator makes Build wait until the history
		/// replay has finished.
		/// </summary>
		private static TORDETORCandle FirstCandle(double[] prices, long[] volumes)
		{
			Bars bars = TestChart.NewBars(4);
			TestChart.Build(bars, prices, volumes, new TORDETORDataClassification());
			Assert.True(Logic(bars).Candles.Count >= 2);
			return Logic(bars).Candles[0];
		}

		/// <summary>
		/// Distances are counted in 0.25 ticks from the probe's end, 4501.75 going up or 4499.25
		/// going down: 4500.25 up (4500.75 down) is six ticks away, 4500.75 up (4500.25 down) four,
		/// and 4501.5 up (4499.5 down) one. The 4 and 6 passed below match the default
		/// ResponsiveValue and InitiatingValue, and ProbeDown mirrors each price as 9001 - p.
		/// </summary>
		[Theory]
		// the heaviest row at the probe's start, six ticks from its end: initiating (BIT up, SIT down)
		[InlineData(false, 1, 4500.25, TORDETORPeriodClassificationType.BIT)]
		[InlineData(true, 1, 4500.75, TORDETORPeriodClassificationType.SIT)]
		// four ticks from the end: between the spreads (NAU, NAD)
		[InlineData(false, 3, 4500.75, TORDETORPeriodClassificationType.NAU)]
		[InlineData(true, 3, 4500.25, TORDETORPeriodClassificationType.NAD)]
		// one tick from the end, on the way back: responsive (RS up, RB down)
		[InlineData(false, 8, 4501.5, TORDETORPeriodClassificationType.RS)]
		[InlineData(true, 8, 4499.5, TORDETORPeriodClassificationType.RB)]
		public void ThePeriodIsClassedByHowFarItsVolumeClusterIsFromTheProbesEnd(bool down, int heavyIndex, double primary, TORDETORPeriodClassificationType expected)
		{
			TORDETORCandle candle = FirstCandle(down ? ProbeDown : ProbeUp, Volumes(heavyIndex, 200));
			// Data Type 4 reads the rising ticks as a probe up and the mirrored ones as a probe
			// down.
			Assert.Equal(down ? TORDETORDirection.Down : TORDETORDirection.Up, candle.ProbeDirection);

			TORDETORPeriodClassificationType classification;
			List<double> primaryPrices, secondaryPrices, additionalPrices;
			// Runs on a new TORDETORLogic with the chart's candle passed in; 0.25 is the
			// instrument's tick and 0.618 the cluster concentration.
			double price = new TORDETORLogic().CalculateVolumeCluster(0.25, candle, 0.618, 4, 6, out classification, out primaryPrices, out secondaryPrices, out additionalPrices);

			Assert.Equal(expected, classification);
			Assert.Equal(primary, price);
			// The 200-contract tick makes its row far heavier than any other, so it alone is
			// primary.
			Assert.Equal(new[] { primary }, primaryPrices);
		}

		[Fact]
		public void TheClusterHasPrimarySecondaryAndAdditionalRows()
		{
			// rows, low to high: 10, 40, 10, 20, 50, 110, 10; the three rows round 4501.25 hold the most (180)
			long[] volumes = Volumes(8, 100);
			// Index 9 is the second 4501.25 tick and index 2 the 4500.5 tick, which brings those
			// rows to 50 and 40.
			volumes[9] = 40;
			volumes[2] = 40;
			TORDETORCandle candle = FirstCandle(ProbeUp, volumes);
			// Rows run from 4500.25 to 4501.75. 4501, 4501.25 and 4501.5 each get two ticks,
			// because the probe passes them on the way up and again on the way back.
			Assert.Equal(new[] { 10, 40, 10, 20, 50, 110, 10 }, candle.CandleRows.OrderBy(r => r.PriceScale).Select(r => r.Sum));

			TORDETORPeriodClassificationType classification;
			List<double> primaryPrices, secondaryPrices, additionalPrices;
			new TORDETORLogic().CalculateVolumeCluster(0.25, candle, 0.618, 4, 6, out classification, out primaryPrices, out secondaryPrices, out additionalPrices);

			// the cluster value is 180 / 3 * 0.618 = 37: the busiest row of the three is primary, another one over 37
			// secondary, a row over 37 outside the three additional
			Assert.Equal(new[] { 4501.5 }, primaryPrices);
			// 4501.25 holds 50, over 37, inside the three rows; 4501, with 20, stays out.
			Assert.Equal(new[] { 4501.25 }, secondaryPrices);
			// 4500.5 holds 40, over 37, but lies outside the 4501 to 4501.5 window, so it is
			// additional; 4501.75, with 10, is not.
			Assert.Equal(new[] { 4500.5 }, additionalPrices);
			// The primary row 4501.5 is one tick under the probe's high of 4501.75, so with
			// spreads 4 and 6 the period is responsive.
			Assert.Equal(TORDETORPeriodClassificationType.RS, classification);

			// a lower concentration (0.382: 22) takes in more rows; the spreads decide the class
			new TORDETORLogic().CalculateVolumeCluster(0.25, candle, 0.382, 1, 2, out classification, out primaryPrices, out secondaryPrices, out additionalPrices);
			Assert.Equal(new[] { 4501.25 }, secondaryPrices);
			Assert.Equal(new[] { 4500.5 }, additionalPrices);
			Assert.Equal(TORDETORPeriodClassificationType.NAU, classification);
		}

		[Fact]
		public void ACandleOfFewerThanThreeRowsHasNoCluster()
		{
			Bars bars = TestChart.NewBars(4);
			TestChart.Build(bars, ProbeUp, Volumes(1, 200), new TORDETORDataClassification());
			// Candle 1 holds only the last history tick and what Build's live tick added, too few
			// rows for a cluster.
			TORDETORCandle open = Logic(bars).Candles[1];
			Assert.True(open.CandleRows.Count < 3);

			TORDETORPeriodClassificationType classification;
			List<double> primaryPrices, secondaryPrices, additionalPrices;
			// Under three rows the method returns 0 with class None and empty lists instead of
			// picking a row.
			Assert.Equal(0, new TORDETORLogic().CalculateVolumeCluster(0.25, open, 0.618, 4, 6, out classification, out primaryPrices, out secondaryPrices, out additionalPrices));
			Assert.Equal(TORDETORPeriodClassificationType.None, classification);
			Assert.Empty(primaryPrices);
		}

		[Fact]
		public void TheIndicatorFillsItsSeriesFromTheCandles()
		{
			Bars bars = TestChart.NewBars(4);
			TORDETORVolumeCluster vca = new TORDETORVolumeCluster();
			// Heavy index 8 makes 4501.5 the primary row, one tick from the probe's end, so bar
			// 0's series read 4501.5 and RS, as in the theory above.
			TestChart.Build(bars, ProbeUp, Volumes(8, 200), new TORDETORDataClassification(), vca);
			TORDETORCandle first = Logic(bars).Candles[0];

			Assert.Equal(4501.5, vca.PrimaryPrice.Get(0));
			Assert.Equal("RS", vca.PeriodClassfication.Get(0));
			Assert.Equal("Up", vca.ProbeDirection.Get(0));
			// The series must equal the candle's own volumes; the non-zero assert keeps two equal
			// zeros from passing.
			Assert.Equal(first.NetVolume, vca.NetVolume.Get(0));
			Assert.Equal(first.CotVolume, vca.CotVolume.Get(0));
			Assert.NotEqual(0, vca.NetVolume.Get(0));
		}

		[Fact]
		public void TheSpreadSettersRefuseAResponsiveSpreadNotUnderTheInitiatingSpread()
		{
			TORDETORVolumeCluster vca = new TORDETORVolumeCluster();
			// The defaults are responsive 4 and initiating 6. A responsive of 6 is not under 6 and
			// an initiating of 4 is not over 4, so both setters throw and keep the old values.
			Assert.Equal("Responsive value must be less than initiating value", Assert.ThrowsAny<Exception>(() => vca.ResponsiveValue = 6).Message);
			Assert.Equal("Initiating value must be greater than responsive value", Assert.ThrowsAny<Exception>(() => vca.InitiatingValue = 4).Message);
			Assert.Equal(4, vca.ResponsiveValue);
			Assert.Equal(6, vca.InitiatingValue);

			// as the property grid sets them: the setter's message comes out of the reflection wrapper
			PropertyDescriptor responsive = TypeDescriptor.GetProperties(vca)["ResponsiveValue"];
			// PropertyDescriptor.SetValue calls the setter through reflection, which can wrap what
			// it throws in a TargetInvocationException; the check unwraps it before reading the
			// message.
			Exception refused = Assert.ThrowsAny<Exception>(() => responsive.SetValue(vca, 7));
			Assert.Equal("Responsive value must be less than initiating value", (refused is TargetInvocationException ? refused.InnerException : refused).Message);
			Assert.Equal(4, vca.ResponsiveValue);

			// Raising initiating to 9 first makes 7 valid, so the same grid call now goes through.
			vca.InitiatingValue = 9;
			responsive.SetValue(vca, 7);
			Assert.Equal(7, vca.ResponsiveValue);
		}

		[Fact]
		public void SavedSpreadsOverTheDefaultInitiatingSpreadLoadBack()
		{
			// NinjaTrader saves an indicator's settings with the XmlSerializer and restores them in the same order
			XmlSerializer serializer = new XmlSerializer(typeof(TORDETORVolumeCluster));
			// Responsive 8 is over the default initiating of 6, so if the serializer set
			// ResponsiveValue before InitiatingValue, it would meet the rule the setter test
			// shows. The round trip must still give back 10 and 8.
			TORDETORVolumeCluster saved = new TORDETORVolumeCluster { InitiatingValue = 10, ResponsiveValue = 8 };
			StringWriter xml = new StringWriter();
			serializer.Serialize(xml, saved);
			TORDETORVolumeCluster loaded = (TORDETORVolumeCluster)serializer.Deserialize(new StringReader(xml.ToString()));
			Assert.Equal(8, loaded.ResponsiveValue);
			Assert.Equal(10, loaded.InitiatingValue);
		}

		[Fact]
		public void SavedColourCodesKeepTheirElementNamesAndLoadBack()
		{
			// workspaces saved before the colours were named hold them as Color_0 .. Color_11 (VCA) and Color_0 .. Color_2 (VCA2)
			OFAVCColorPrameter vc = new OFAVCColorPrameter { BITColor1 = Color.Lime, SITColor3 = Color.Red, NAUColor1 = Color.Blue, NADColor3 = Color.Gold };
			StringWriter xml = new StringWriter();
			new XmlSerializer(typeof(OFAVCColorPrameter)).Serialize(xml, vc);
			// This loop checks only that the numbered element names are present; the load below
			// checks the values.
			foreach (string element in new[] { "Color_0", "Color_5", "Color_6", "Color_11" })
				Assert.Contains("<" + element + ">", xml.ToString());
			OFAVCColorPrameter loaded = (OFAVCColorPrameter)new XmlSerializer(typeof(OFAVCColorPrameter)).Deserialize(new StringReader(xml.ToString()));
			Assert.Equal(new[] { Color.Lime.ToArgb(), Color.Red.ToArgb(), Color.Blue.ToArgb(), Color.Gold.ToArgb() },
				new[] { loaded.BITColor1.ToArgb(), loaded.SITColor3.ToArgb(), loaded.NAUColor1.ToArgb(), loaded.NADColor3.ToArgb() });

			// The three VCA2 colours go through the same round trip, with elements Color_0 to
			// Color_2.
			OFAVC2ColorPrameter vc2 = new OFAVC2ColorPrameter { POCBuyColor = Color.Lime, VABuyColor = Color.Red, VASellColor = Color.Blue };
			xml = new StringWriter();
			new XmlSerializer(typeof(OFAVC2ColorPrameter)).Serialize(xml, vc2);
			foreach (string element in new[] { "Color_0", "Color_1", "Color_2" })
				Assert.Contains("<" + element + ">", xml.ToString());
			OFAVC2ColorPrameter loaded2 = (OFAVC2ColorPrameter)new XmlSerializer(typeof(OFAVC2ColorPrameter)).Deserialize(new StringReader(xml.ToString()));
			Assert.Equal(new[] { Color.Lime.ToArgb(), Color.Red.ToArgb(), Color.Blue.ToArgb() },
				new[] { loaded2.POCBuyColor.ToArgb(), loaded2.VABuyColor.ToArgb(), loaded2.VASellColor.ToArgb() });
		}

		[Fact]
		public void TheLevelConverterShowsLevelsAsDigits()
		{
			// The converter is taken as the grid sees it, through TypeDescriptor and the
			// property's attributes.
			TypeConverter converter = TypeDescriptor.GetProperties(new TORDETORVolumeCluster())["ClusterConcentration"].Converter;
			Assert.IsType<OFAVCValueConvert>(converter);
			foreach (TypeConverter levels in new[] { converter, new OFADCValueConvert(typeof(TORDETORLevelValue)) })
				for (int level = 1; level <= 5; level++)
				{
					// Levels 1 to 5 print as their digit and parse back to the same
					// TORDETORLevelValue.
					Assert.Equal(level.ToString(), levels.ConvertToString((TORDETORLevelValue)level));
					Assert.Equal((TORDETORLevelValue)level, levels.ConvertFromString(level.ToString()));
				}
			// A digit outside 1 to 5, here 9, is read as One instead of failing.
			Assert.Equal(TORDETORLevelValue.One, converter.ConvertFromString("9"));

			PropertyDescriptor strong = TypeDescriptor.GetProperties(new TORDETORDataClassification())["StrongBidAskLevel"];
			Assert.IsType<OFADCValueConvert>(strong.Converter);
		}

		[Fact]
		public void TheTradeSizeConverterShowsTheFilterTypesByName()
		{
			TypeConverter converter = TypeDescriptor.GetProperties(new TORDETORDataClassification())["TradeSizeFilterType"].Converter;
			// Each filter type must print as its enum name and parse back from it.
			Assert.IsType<TORDETORTradeSizeFilterValueConvert>(converter);
			foreach (TORDETORTradeSizeFilterType type in Enum.GetValues(typeof(TORDETORTradeSizeFilterType)))
			{
				Assert.Equal(type.ToString(), converter.ConvertToString(type));
				Assert.Equal(type, converter.ConvertFromString(type.ToString()));
			}
			// A name that is not a filter type falls back to None.
			Assert.Equal(TORDETORTradeSizeFilterType.None, converter.ConvertFromString("Other"));
		}

		#region On the chart


		/// <summary>
		/// Marker colours: the chart tests count pixels of exactly these values to find the cluster
		/// drawing.
		/// </summary>
		private static readonly Color ClusterColor = Color.FromArgb(250, 0, 250);
		private static readonly Color OtherClusterColor = Color.FromArgb(0, 250, 250);

		/// <summary>Custom colour codes with one colour for every class and level.</summary>
		private static OFAVCColorPrameter Colors(Color color)
		{
			// All 18 class-and-level colours share one value, so whatever class and level the
			// candle gets, its cluster rows are expected in that colour; ColorCode is set to
			// Custom.
			return new OFAVCColorPrameter
			{
				ColorCode = ColorCodeType.Custom,
				BITColor1 = color, BITColor2 = color, BITColor3 = color, SITColor1 = color, SITColor2 = color, SITColor3 = color,
				RSColor1 = color, RSColor2 = color, RSColor3 = color, RBColor1 = color, RBColor2 = color, RBColor3 = color,
				NAUColor1 = color, NAUColor2 = color, NAUColor3 = color, NADColor1 = color, NADColor2 = color, NADColor3 = color
			};
		}

		private static ChartControl Chart(TORDETORVolumeCluster vca)
		{
			// Heavy index 8 puts the first candle's primary row at 4501.5, as
			// TheIndicatorFillsItsSeriesFromTheCandles asserts.
			return TestChart.Build(TestChart.NewBars(4), ProbeUp, Volumes(8, 200), new TORDETORDataClassification(), vca);
		}

		[Fact]
		public void OnThePricePanelTheClusterRowsAreColouredInsideTheCandles()
		{
			// With the gradient off, the test expects the rows in the exact marker colour.
			TORDETORVolumeCluster vca = new TORDETORVolumeCluster { VolumeClusterColors = Colors(ClusterColor), UseGradientColor = false };
			ChartControl chart = Chart(vca);
			Bitmap bitmap = TestChart.Paint(chart);

			// The whole chart serves as the price panel here, as no second panel is used.
			Rectangle price = new Rectangle(Point.Empty, chart.Size);
			// the primary row of the first candle (4501.5), between the candle's x bounds
			int x = chart.GetXByBarIdx(chart.Bars, 0), y = chart.GetYByValue(chart.Bars, 4501.5);
			// Two pixels left of the bar's centre x, on the primary row's y, lies inside the
			// candle.
			Assert.Equal(ClusterColor.ToArgb(), bitmap.GetPixel(x - 2, y).ToArgb());
			// From the chart's left edge to half a bar space left of the candle's centre, 40
			// pixels above and below the row, no marker pixel may show, so the row stays within
			// its candle.
			Assert.Equal(0, TestChart.Pixels(bitmap, new Rectangle(0, y - 40, x - chart.BarSpace / 2, 80), ClusterColor));

			chart.RemoveIndicator(vca);
			// After removal, a fresh paint holds no marker pixel anywhere.
			Assert.Equal(0, TestChart.Pixels(TestChart.Paint(chart), price, ClusterColor));
		}

		[Fact]
		public void WithPanelTwoTheClusterIsDrawnInItsOwnPanelUnderThePricePanel()
		{
			TORDETORVolumeCluster vca = new TORDETORVolumeCluster { VolumeClusterColors = Colors(ClusterColor), UseGradientColor = false, PanelUI = 2 };
			ChartControl chart = Chart(vca);
			Bitmap bitmap = TestChart.Paint(chart);

			// The price panel is the top two thirds of the chart (y 0 to 400 on 600 pixels) and
			// panel two the rest.
			Rectangle price = TestChart.PricePanel(chart), own = TestChart.PanelTwo(chart);
			Assert.Equal(0, TestChart.Pixels(bitmap, price, ClusterColor));
			Assert.True(TestChart.Pixels(bitmap, own, ClusterColor) > 0);
			// the candles stay in the price panel
			Assert.True(TestChart.Pixels(bitmap, price, Color.Green) > 0);
			Assert.Equal(0, TestChart.Pixels(bitmap, own, Color.Green));
		}

		[Fact]
		public void NewSettingsAreUsedOnceTheChartAppliesThem()
		{
			TORDETORVolumeCluster vca = new TORDETORVolumeCluster { VolumeClusterColors = Colors(ClusterColor), UseGradientColor = false };
			ChartControl chart = Chart(vca);
			Rectangle price = new Rectangle(Point.Empty, chart.Size);
			Assert.True(TestChart.Pixels(TestChart.Paint(chart), price, ClusterColor) > 0);

			// The new colours are applied by ReloadIndicator; after it the old marker must be
			// gone, the new one shown, and the series still hold 4501.5.
			vca.VolumeClusterColors = Colors(OtherClusterColor);
			chart.ReloadIndicator(vca);
			Bitmap bitmap = TestChart.Paint(chart);
			Assert.Equal(0, TestChart.Pixels(bitmap, price, ClusterColor));
			Assert.True(TestChart.Pixels(bitmap, price, OtherClusterColor) > 0);
			Assert.Equal(4501.5, vca.PrimaryPrice.Get(0));
		}

		#endregion

		#region The "Color Codes" editors, as the property grid calls them

		/// <summary>What the property grid hands an editor: a service that shows its dialogs.</summary>
		private class GridServices : IServiceProvider, IWindowsFormsEditorService
		{
			public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
			public void CloseDropDown() { }
			public void DropDownControl(Control control) { }
			public DialogResult ShowDialog(Form dialog) { return dialog.ShowDialog(); }
		}

		/// <summary>Runs the editor as the grid's "..." does; once its dialog is shown, the action works it like a user.</summary>
		private static object Edit<TDialog>(UITypeEditor editor, object value, Action<TDialog> user) where TDialog : Form
		{
			// Modal is the edit style that gives the grid's "..." button, so any other style fails
			// here first.
			Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(null));
			Exception failure = null;
			bool shown = false;
			using (Timer timer = new Timer { Interval = 50 })
			{
				// The Windows Forms timer ticks on the UI thread inside ShowDialog's loop, polling
				// every 50 ms until a visible TDialog exists, then stops so the action runs only
				// once.
				timer.Tick += delegate
				{
					TDialog dialog = Application.OpenForms.OfType<TDialog>().FirstOrDefault(f => f.Visible);
					if (dialog == null)
						return;
					timer.Stop();
					shown = true;
					// A failing action is caught and the dialog closed with Abort, so EditValue
					// returns; the failure is then rethrown, wrapped, on the test's own path.
					try
					{
						user(dialog);
					}
					catch (Exception e)
					{
						failure = e;
						dialog.DialogResult = DialogResult.Abort;
					}
				};
				timer.Start();
				object result = editor.EditValue(null, new GridServices(), value);
				if (failure != null)
					throw new Exception("the dialog failed", failure);
				// This assert proves the action ran, so an editor that returned without showing
				// its dialog fails.
				Assert.True(shown);
				return result;
			}
		}

		private static T Find<T>(Form dialog, string name) where T : Control
		{
			// Searches nested controls too; Single fails if no control or more than one has the
			// name.
			return (T)dialog.Controls.Find(name, true).Single();
		}

		[Fact]
		public void VcaColorCodesOkGivesNewCustomColoursAndCancelKeepsTheOld()
		{
			OFAVCColorPrameter old = new OFAVCColorPrameter();
			// A new parameter starts on Universal codes, with the details group disabled until
			// Custom is picked.
			Assert.Equal(ColorCodeType.Universal, old.ColorCode);

			object edited = Edit<OFAVCColorDialog>(new OFAVCColorEditor(), old, dialog =>
			{
				Assert.False(Find<GroupBox>(dialog, "grbDetails").Enabled);
				Find<RadioButton>(dialog, "rbtCustom").Checked = true;
				Assert.True(Find<GroupBox>(dialog, "grbDetails").Enabled);
				Find<Button>(dialog, "btnBIT1").BackColor = ClusterColor;
				Find<Button>(dialog, "btnOk").PerformClick();
			});
			OFAVCColorPrameter custom = Assert.IsType<OFAVCColorPrameter>(edited);
			// OK gives a new instance; the one passed in stays Universal, as the last assert
			// checks.
			Assert.NotSame(old, custom);
			Assert.Equal(ColorCodeType.Custom, custom.ColorCode);
			Assert.Equal(ClusterColor.ToArgb(), custom.BITColor1.ToArgb());
			// A colour the dialog did not touch comes back as (64, 0, 0).
			Assert.Equal(Color.FromArgb(64, 0, 0).ToArgb(), custom.RSColor1.ToArgb());
			Assert.Equal(ColorCodeType.Universal, old.ColorCode);

			object cancelled = Edit<OFAVCColorDialog>(new OFAVCColorEditor(), custom, dialog =>
			{
				Assert.True(Find<RadioButton>(dialog, "rbtCustom").Checked);
				Assert.Equal(ClusterColor.ToArgb(), Find<Button>(dialog, "btnBIT1").BackColor.ToArgb());
				// Switching to Universal and then cancelling must drop the switch: the same
				// instance comes back, still Custom.
				Find<RadioButton>(dialog, "rbtUniversal").Checked = true;
				Find<Button>(dialog, "btnCancel").PerformClick();
			});
			Assert.Same(custom, cancelled);
			Assert.Equal(ColorCodeType.Custom, custom.ColorCode);
		}

		[Fact]
		public void NinjaColorCodesOkGivesANewParameterThatTheCandlesUse()
		{
			OFADCColorParameter old = new OFADCColorParameter();
			object edited = Edit<OFADCColorDialog>(new OFADCColorEditor(), old, dialog =>
			{
				Find<RadioButton>(dialog, "rbtCustom").Checked = true;
				Control details = Find<GroupBox>(dialog, "grbDetails");
				// Controls are picked by position in the details group: the first button is the
				// one the asserts read back as Color1, the first NumericUpDown as SizeColor1 and
				// the last CheckBox as ShowNegativeColor.
				Button zeroBid = details.Controls.OfType<Button>().First();
				Assert.True(zeroBid.Enabled);
				zeroBid.BackColor = ClusterColor;
				details.Controls.OfType<NumericUpDown>().First().Value = 14;
				details.Controls.OfType<CheckBox>().Last().Checked = false;
				Find<Button>(dialog, "btnOk").PerformClick();
			});
			OFADCColorParameter custom = Assert.IsType<OFADCColorParameter>(edited);
			Assert.NotSame(old, custom);
			Assert.Equal(ColorCodeType.Custom, custom.ColorCode);
			Assert.Equal(ClusterColor.ToArgb(), custom.Color1.ToArgb());
			Assert.Equal(14, custom.SizeColor1);
			Assert.False(custom.ShowNegativeColor);
			// ShowZeroColor and Color2 were not touched, so they keep their values.
			Assert.True(custom.ShowZeroColor);
			Assert.Equal(old.Color2, custom.Color2);

			object cancelled = Edit<OFADCColorDialog>(new OFADCColorEditor(), custom, dialog =>
			{
				Assert.True(Find<RadioButton>(dialog, "rbtCustom").Checked);
				Find<RadioButton>(dialog, "rbtUniversal").Checked = true;
				Find<Button>(dialog, "btnCancel").PerformClick();
			});
			Assert.Same(custom, cancelled);

			// the candles draw the zero bid volumes in the new colour once the chart applies the setting
			Bars bars = TestChart.NewBars(4);
			// A new classification indicator starts with its own colours, so the marker must be
			// absent until DCColors is set.
			TORDETORDataClassification ninja = new TORDETORDataClassification();
			ChartControl chart = TestChart.Build(bars, ProbeUp, Volumes(8, 200), ninja);
			// Pixels count when their summed RGB distance from the marker is under 60, not only on
			// an exact match: (230, 20, 240) is 20 + 20 + 10 = 50 away and counts.
			Func<Color, bool> near = c => Math.Abs(c.R - ClusterColor.R) + Math.Abs(c.G - ClusterColor.G) + Math.Abs(c.B - ClusterColor.B) < 60;
			Assert.Equal(0, TestChart.CountPixels(TestChart.Paint(chart), near));
			ninja.DCColors = custom;
			// ReloadIndicator applies the new DCColors, after which the next paint must show the
			// marker.
			chart.ReloadIndicator(ninja);
			Assert.True(TestChart.CountPixels(TestChart.Paint(chart), near) > 0);
		}

		#endregion
	}
}
