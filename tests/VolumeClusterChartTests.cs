using System;
using System.ComponentModel;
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
	/// <summary>" TORDETOR/VCA" on the chart, in the price panel or its own, and the "Color Codes" editors.</summary>
	[Collection("Chart")]
	public class VolumeClusterChartTests
	{
		private static readonly double[] ProbeUpThenRotation =
			{ 4500, 4500.25, 4500.5, 4500.75, 4501, 4501.25, 4501.5, 4501.75, 4501.5, 4501.25, 4501, 4500.75 };
		private static readonly long[] Volumes = { 10, 10, 10, 10, 10, 10, 10, 10, 200, 10, 10, 10 };

		private static readonly Color ClusterColor = Color.FromArgb(250, 0, 250);
		private static readonly Color OtherClusterColor = Color.FromArgb(0, 250, 250);

		/// <summary>Custom colour codes with one colour for every class and level.</summary>
		private static OFAVCColorPrameter Colors(Color color)
		{
			return new OFAVCColorPrameter
			{
				ColorCode = ColorCodeType.Custom,
				Color_0 = color, Color_1 = color, Color_2 = color, Color_3 = color, Color_4 = color, Color_5 = color,
				RSColor1 = color, RSColor2 = color, RSColor3 = color, RBColor1 = color, RBColor2 = color, RBColor3 = color,
				Color_6 = color, Color_7 = color, Color_8 = color, Color_9 = color, Color_10 = color, Color_11 = color
			};
		}

		private static ChartControl Chart(TORDETORVolumeCluster vca)
		{
			Bars bars = TestChart.NewBars(4);
			return TestChart.Build(bars, ProbeUpThenRotation, Volumes, new TORDETORDataClassification(), vca);
		}

		private static int Pixels(Bitmap bitmap, Rectangle area, Color color)
		{
			int count = 0;
			for (int x = Math.Max(0, area.Left); x < Math.Min(bitmap.Width, area.Right); x++)
				for (int y = Math.Max(0, area.Top); y < Math.Min(bitmap.Height, area.Bottom); y++)
					if (bitmap.GetPixel(x, y).ToArgb() == color.ToArgb())
						count++;
			return count;
		}

		[Fact]
		public void OnThePricePanelTheClusterRowsAreColouredInsideTheCandles()
		{
			TORDETORVolumeCluster vca = new TORDETORVolumeCluster { VolumeClusterColors = Colors(ClusterColor), UseGradientColor = false };
			ChartControl chart = Chart(vca);
			Bitmap bitmap = TestChart.Paint(chart);

			Assert.Equal(new[] { 1 }, chart.PanelNumbers);
			Rectangle price = chart.GetPanelBounds(1);
			Assert.Equal(chart.Height, price.Height);
			// the primary row of the first candle (4501.5), between the candle's x bounds
			int x = chart.GetXByBarIdx(chart.Bars, 0), y = chart.GetYByValue(chart.Bars, 4501.5);
			Assert.Equal(ClusterColor.ToArgb(), bitmap.GetPixel(x - 2, y).ToArgb());
			Assert.Equal(0, Pixels(bitmap, new Rectangle(0, y - 40, x - chart.BarSpace / 2, 80), ClusterColor));

			chart.RemoveIndicator(vca);
			Assert.Equal(0, Pixels(TestChart.Paint(chart), price, ClusterColor));
		}

		[Fact]
		public void WithPanelTwoTheClusterIsDrawnInItsOwnPanelUnderThePricePanel()
		{
			TORDETORVolumeCluster vca = new TORDETORVolumeCluster { VolumeClusterColors = Colors(ClusterColor), UseGradientColor = false, PanelUI = 2 };
			ChartControl chart = Chart(vca);
			Bitmap bitmap = TestChart.Paint(chart);

			Assert.Equal(new[] { 1, 2 }, chart.PanelNumbers);
			Rectangle price = chart.GetPanelBounds(1), own = chart.GetPanelBounds(2);
			Assert.Equal(0, price.Top);
			Assert.Equal(price.Bottom, own.Top);
			Assert.Equal(chart.Height, own.Bottom);
			Assert.True(price.Height > own.Height);

			Assert.Equal(0, Pixels(bitmap, price, ClusterColor));
			Assert.True(Pixels(bitmap, own, ClusterColor) > 0);
			// the candles stay in the price panel
			Assert.True(Pixels(bitmap, price, Color.Green) > 0);
			Assert.Equal(0, Pixels(bitmap, own, Color.Green));
		}

		[Fact]
		public void AnIndicatorThatIsNoOverlayGetsANewPanelAndItsOwnScale()
		{
			Bars bars = TestChart.NewBars(4);
			Level level = new Level();
			ChartControl chart = TestChart.Build(bars, ProbeUpThenRotation, Volumes, new TORDETORDataClassification(), level);
			TestChart.Paint(chart);

			Assert.Equal(2, level.PanelUI);
			Assert.Equal(chart.GetPanelBounds(2), level.PlottedBounds);
			// the two bars plot 100 and 200: the panel's range
			Assert.Equal(100, level.PlottedMin);
			Assert.Equal(200, level.PlottedMax);
			Assert.True(level.PlottedY100 > level.PlottedY200);
			Assert.Equal(chart.GetPanelBounds(2).Bottom - 1, level.PlottedY100);
			Assert.InRange(level.PlottedY100, chart.GetPanelBounds(2).Top, chart.GetPanelBounds(2).Bottom);
		}

		/// <summary>An indicator of its own panel: plots 100 on the first bar, 200 on the next, and remembers how its panel was painted.</summary>
		private class Level : Indicator
		{
			public Rectangle PlottedBounds;
			public double PlottedMin, PlottedMax;
			public int PlottedY100, PlottedY200;

			protected override void Initialize()
			{
				Add(new Plot(Color.Blue, PlotStyle.Line, "Level"));
				Overlay = false;
			}

			protected override void OnBarUpdate()
			{
				Values[0].Set(100 + 100 * CurrentBar);
			}

			public override void Plot(Graphics graphics, Rectangle bounds, double min, double max)
			{
				PlottedBounds = bounds;
				PlottedMin = min;
				PlottedMax = max;
				PlottedY100 = ChartControl.GetYByValue(Bars, 100);
				PlottedY200 = ChartControl.GetYByValue(Bars, 200);
			}
		}

		[Fact]
		public void NewSettingsAreUsedOnceTheChartAppliesThem()
		{
			TORDETORVolumeCluster vca = new TORDETORVolumeCluster { VolumeClusterColors = Colors(ClusterColor), UseGradientColor = false };
			ChartControl chart = Chart(vca);
			Bitmap before = TestChart.Paint(chart);
			Rectangle price = chart.GetPanelBounds(1);
			Assert.True(Pixels(before, price, ClusterColor) > 0);

			vca.VolumeClusterColors = Colors(OtherClusterColor);
			chart.ReloadIndicator(vca);
			Bitmap bitmap = TestChart.Paint(chart);
			Assert.Equal(0, Pixels(bitmap, price, ClusterColor));
			Assert.True(Pixels(bitmap, price, OtherClusterColor) > 0);
			Assert.Equal(4501.5, vca.PrimaryPrice.Get(0));

			vca.PanelUI = 2;
			chart.ReloadIndicator(vca);
			bitmap = TestChart.Paint(chart);
			Assert.Equal(0, Pixels(bitmap, chart.GetPanelBounds(1), OtherClusterColor));
			Assert.True(Pixels(bitmap, chart.GetPanelBounds(2), OtherClusterColor) > 0);
		}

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
			Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(null));
			Exception failure = null;
			bool shown = false;
			using (Timer timer = new Timer { Interval = 50 })
			{
				timer.Tick += delegate
				{
					TDialog dialog = Application.OpenForms.OfType<TDialog>().FirstOrDefault(f => f.Visible);
					if (dialog == null)
						return;
					timer.Stop();
					shown = true;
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
				Assert.True(shown);
				return result;
			}
		}

		private static T Find<T>(Form dialog, string name) where T : Control
		{
			return (T)dialog.Controls.Find(name, true).Single();
		}

		[Fact]
		public void VcaColorCodesOkGivesNewCustomColoursAndCancelKeepsTheOld()
		{
			OFAVCColorPrameter old = new OFAVCColorPrameter();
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
			Assert.NotSame(old, custom);
			Assert.Equal(ColorCodeType.Custom, custom.ColorCode);
			Assert.Equal(ClusterColor.ToArgb(), custom.Color_0.ToArgb());
			Assert.Equal(Color.FromArgb(64, 0, 0).ToArgb(), custom.RSColor1.ToArgb());
			Assert.Equal(ColorCodeType.Universal, old.ColorCode);

			object cancelled = Edit<OFAVCColorDialog>(new OFAVCColorEditor(), custom, dialog =>
			{
				Assert.True(Find<RadioButton>(dialog, "rbtCustom").Checked);
				Assert.Equal(ClusterColor.ToArgb(), Find<Button>(dialog, "btnBIT1").BackColor.ToArgb());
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
			TORDETORDataClassification ninja = new TORDETORDataClassification();
			ChartControl chart = TestChart.Build(bars, ProbeUpThenRotation, Volumes, ninja);
			Func<Color, bool> near = c => Math.Abs(c.R - ClusterColor.R) + Math.Abs(c.G - ClusterColor.G) + Math.Abs(c.B - ClusterColor.B) < 60;
			Assert.Equal(0, TestChart.CountPixels(TestChart.Paint(chart), near));
			ninja.DCColors = custom;
			chart.ReloadIndicator(ninja);
			Assert.True(TestChart.CountPixels(TestChart.Paint(chart), near) > 0);
		}

		#endregion
	}
}
