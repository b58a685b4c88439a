/*
 * Checks the second volume cluster indicator on a chart built by TestChart from one open candle.
 * It covers the POC overlay being drawn and then removed, its placement in panel two, the candle
 * profile (POC, VWAP, value and cluster areas) computed by the bars type's logic, and the colour
 * each ColorLogic picks for the last price. PocOnly turns off everything but the POC, so the set
 * of colours in a painted bitmap tells whether Buy, Sell or Neutral was chosen. The Color Codes
 * editor runs modally and is worked from a Windows Forms timer that fires while its dialog is
 * open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using NinjaTrader.TORDETOR;
using Xunit;

namespace TORDETOR.Tests
{
	public class VolumeCluster2Tests
	{
		// one open candle: 4500.25 x10, 4500.5 x10, 4500.75 x50, 4501 x40, 4501.25 x10, 4501.5 x30 (the first tick only seeds)
		private static readonly double[] OneCandle =
			{ 4500.5, 4500.25, 4500.5, 4500.75, 4500.75, 4500.75, 4500.75, 4500.75, 4501, 4501, 4501, 4501, 4501.25, 4501.5, 4501.5, 4501.5 };

		/// <summary>
		/// Marker colours for the POC's buy, sell and neutral states; the tests look for their
		/// exact ARGB values in painted bitmaps.
		/// </summary>
		private static readonly Color Buy = Color.FromArgb(10, 200, 10), Sell = Color.FromArgb(200, 10, 10), Neutral = Color.FromArgb(10, 10, 200);

		/// <summary>
		/// Cluster, value area, VWAP and gradient are switched off, so of these switches only the
		/// POC is left on and its colour shows which side the logic picked. ClusterPercent 50 and
		/// ValueAreaPercent 60 give the areas listed in the colour-logic test.
		/// </summary>
		private static TORDETORVolumeCluster2 PocOnly(OFAVC2ColorLogic logic)
		{
			OFAVC2ColorPrameter colors = new OFAVC2ColorPrameter { POCBuyColor = Buy, POCSellColor = Sell, POCNeutralColor = Neutral };
			return new TORDETORVolumeCluster2 { ClusterPercent = 50, ValueAreaPercent = 60, ColorLogic = logic, VolumeClusterColors = colors, UseGradientColor = false, ShowCluster = false, ShowValueArea = false, ShowVWAP = false };
		}

		private static HashSet<int> Colours(ChartControl chart)
		{
			// Paints the whole chart afresh and keeps each distinct ARGB value once, however many
			// pixels carry it.
			Bitmap bitmap = TestChart.Paint(chart);
			HashSet<int> colours = new HashSet<int>();
			for (int x = 0; x < bitmap.Width; x++)
				for (int y = 0; y < bitmap.Height; y++)
					colours.Add(bitmap.GetPixel(x, y).ToArgb());
			return colours;
		}

		[Fact]
		public void OverlayIsDrawnInTheCandlesFromStartUntilTermination()
		{
			// With ColorLogic None the POC takes the buy colour, as the None column of the
			// colour-logic table also expects.
			TORDETORVolumeCluster2 vc2 = PocOnly(OFAVC2ColorLogic.None);
			ChartControl chart = TestChart.Build(TestChart.NewBars(4), OneCandle, new TORDETORDataClassification(), vc2);
			Assert.Contains(Buy.ToArgb(), Colours(chart));

			// Removing the indicator must stop its drawing on the next paint.
			chart.RemoveIndicator(vc2);
			Assert.DoesNotContain(Buy.ToArgb(), Colours(chart));
		}

		[Fact]
		public void InPanelTwoTheOverlayIsDrawnThereWithItsOwnSettings()
		{
			TORDETORVolumeCluster2 vc2 = PocOnly(OFAVC2ColorLogic.None);
			// PanelUI 2 puts the overlay in the panel under the price panel; on the 600-pixel
			// chart TestChart.PanelTwo is y 400 to 600.
			vc2.PanelUI = 2;
			ChartControl chart = TestChart.Build(TestChart.NewBars(4), OneCandle, new TORDETORDataClassification(), vc2);
			Bitmap bitmap = TestChart.Paint(chart);

			Assert.Equal(0, TestChart.Pixels(bitmap, TestChart.PricePanel(chart), Buy));
			Assert.True(TestChart.Pixels(bitmap, TestChart.PanelTwo(chart), Buy) > 0);
		}

		[Fact]
		public void CandleProfileGivesPocVwapValueAreaAndClusterArea()
		{
			Bars bars = TestChart.NewBars(4);
			TestChart.Build(bars, OneCandle, new TORDETORDataClassification(), new TORDETORVolumeCluster2());
			// The profile is read from the logic object of the chart's own bars type, which the
			// history ticks filled, so candle 0 is the open candle of OneCandle.
			TORDETORLogic logic = ((TORDETORBarsType)bars.BarsType).TORDETORLogicObject;
			List<double> primary, clusterArea, valueArea;
			double poc, vwap, vah, val, cah, cal;

			// With the row volumes listed above (150 in all), the four value-area rows hold 50 +
			// 40 + 10 + 30 = 130, past 70% (105), and the two cluster rows hold 90, past 50% (75).
			// VWAP is 142.5 / 150 = 0.95 over 4500.
			logic.CalculateVolumeCluster2(0, 0.25, logic.Candles[0], 70, 50, bars, out primary, out poc, out vwap, out vah, out val, out cah, out cal, out clusterArea, out valueArea);

			// VWAP 4500.95 rounds to the tick; the areas grow two rows at a time to the heavier side, then one row
			Assert.Equal(new[] { 4500.75, 4501 }, new[] { poc, vwap });
			Assert.Equal(new[] { 4500.75, 4501, 4501.25, 4501.5 }, valueArea);
			Assert.Equal(new[] { 4500.75, 4501.5 }, new[] { val, vah });
			Assert.Equal(new[] { 4500.75, 4501 }, clusterArea);
			Assert.Equal(new[] { 4500.75, 4501 }, new[] { cal, cah });
		}

		[Fact]
		public void EachColorLogicChoosesBuySellOrNeutralByTheLastPrice()
		{
			// POC 4500.75, VWAP 4501, value area (60%) and cluster area (50%) 4500.75-4501
			OFAVC2ColorLogic[] logics = { OFAVC2ColorLogic.POCLogic, OFAVC2ColorLogic.ValueLogic, OFAVC2ColorLogic.ClusterLogic, OFAVC2ColorLogic.VWAPLogic, OFAVC2ColorLogic.None };
			// Rows are last prices and columns follow the order of logics. 4500.5 lies under the
			// POC, the VWAP and both areas, so every logic but None sells. 4501 is the VWAP and
			// the top of both areas, so those three go neutral, while it is above the POC at
			// 4500.75, so POCLogic buys. 4501.5 lies above everything.
			var expected = new Dictionary<double, Color[]>
			{
				{ 4500.5, new[] { Sell, Sell, Sell, Sell, Buy } },
				{ 4501, new[] { Buy, Neutral, Neutral, Neutral, Buy } },
				{ 4501.5, new[] { Buy, Buy, Buy, Buy, Buy } },
			};
			TORDETORVolumeCluster2 vc2 = PocOnly(logics[0]);
			ChartControl chart = TestChart.Build(TestChart.NewBars(4), OneCandle, new TORDETORDataClassification(), vc2);
			DateTime time = TestChart.Day.AddMinutes(1);
			foreach (KeyValuePair<double, Color[]> last in expected)
			{
				// Each live tick sets the last price the logics compare; these ticks come a second
				// apart after the minute mark, later than every tick Build sent.
				TestChart.Live(chart, last.Key - 0.25, last.Key, last.Key, 1, time = time.AddSeconds(1));
				for (int i = 0; i < logics.Length; i++)
				{
					// A new indicator with the next logic replaces the old one, so every logic is
					// judged on the same chart and the same last price.
					chart.RemoveIndicator(vc2);
					chart.AddIndicator(vc2 = PocOnly(logics[i]));
					HashSet<int> colours = Colours(chart);
					Assert.True(colours.Contains(last.Value[i].ToArgb()), logics[i] + " at " + last.Key);
					// Exactly one of the three POC colours may appear, so a logic that painted two
					// of the states would fail here.
					Assert.Equal(1, new[] { Buy, Sell, Neutral }.Count(c => colours.Contains(c.ToArgb())));
				}
			}
		}

		/// <summary>
		/// Hands itself out as the editor service; ShowDialog runs the dialog modally, and the
		/// drop-down calls do nothing.
		/// </summary>
		private class EditorService : IServiceProvider, IWindowsFormsEditorService
		{
			public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
			public void CloseDropDown() { }
			public void DropDownControl(Control control) { }
			public DialogResult ShowDialog(Form dialog) { return dialog.ShowDialog(); }
		}

		/// <summary>Opens the Color Codes editor as the property grid's "..." does, sets two buttons' colours and presses one.</summary>
		private static OFAVC2ColorPrameter Edit(OFAVC2ColorPrameter value, string press, out Color[] shown)
		{
			Color[] loaded = null;
			// A Windows Forms timer ticks on the thread whose message loop ShowDialog pumps, so it
			// fires while EditValue is blocked in the modal dialog, polling every 50 ms until the
			// dialog is visible.
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				OFAVC2ColorDialog dialog = Application.OpenForms.OfType<OFAVC2ColorDialog>().FirstOrDefault(d => d.Visible);
				if (dialog == null)
					return;
				timer.Stop();
				Func<string, Control> button = name => dialog.Controls.Find(name, true)[0];
				// The button colours are read before they are changed, so the caller can check
				// what the dialog loaded from value.
				loaded = new[] { button("btnPOCBuy").BackColor, button("btnVABuy").BackColor, button("btnVASell").BackColor };
				button("btnPOCBuy").BackColor = Buy;
				button("btnVASell").BackColor = Sell;
				((Button)button(press)).PerformClick();
			};
			timer.Start();
			// EditValue returns after the pressed button closes the dialog; if no dialog ever
			// appeared, shown stays null.
			object edited = new OFAVC2ColorEditor().EditValue(null, new EditorService(), value);
			timer.Dispose();
			shown = loaded;
			return (OFAVC2ColorPrameter)edited;
		}

		[Fact]
		public void ColorDialogOkTakesTheNewColoursAndCancelKeepsThem()
		{
			OFAVC2ColorPrameter colors = new OFAVC2ColorPrameter { POCBuyColor = Neutral, VABuyColor = Color.Gold, VASellColor = Color.Silver };
			Color[] shown;

			// Cancel must hand back the very instance passed in and leave its colours unchanged.
			Assert.Same(colors, Edit(colors, "btnCancel", out shown));
			Assert.Equal(new[] { Neutral, Color.Gold, Color.Silver }.Select(c => c.ToArgb()), shown.Select(c => c.ToArgb()));
			Assert.Equal(Neutral, colors.POCBuyColor);

			OFAVC2ColorPrameter edited = Edit(colors, "btnOk", out shown);
			// OK returns the two changed colours and keeps VABuyColor, which the dialog did not
			// touch, as Gold.
			Assert.Equal(new[] { Buy, Color.Gold, Sell }, new[] { edited.POCBuyColor, edited.VABuyColor, edited.VASellColor });
		}
	}
}
