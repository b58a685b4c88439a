/*
 * Exercises the exhaustion and momentum indicators on top of the data classification indicator,
 * which Chart always adds first. Fade sends trades of shrinking volume away from 4500.75 and one
 * trade back, so the live candle's high or low ends in a fading run. Tests then read the
 * indicators' marks and momentum prices, painted pixels, user-defined patterns and their editing
 * dialog, and the PlaySound lines captured from the console.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using NinjaTrader.TORDETOR;
using Xunit;

namespace TORDETOR.Tests
{
	public class ExhaustionMomentumTests
	{
		// up six ticks and back four: the live candle opens at 4500.75
		private static readonly double[] History =
			{ 4500, 4500.25, 4500.5, 4500.75, 4501, 4501.25, 4501.5, 4501.75, 4501.5, 4501.25, 4501, 4500.75 };

		/// <summary>
		/// Each Trade moves _time one second on, so every trade is a new, later tick in the same
		/// session.
		/// </summary>
		private DateTime _time = TestChart.Day.AddMinutes(5);

		private static ChartControl Chart(params IndicatorBase[] indicators)
		{
			return TestChart.Build(TestChart.NewBars(2), History, new IndicatorBase[] { new TORDETORDataClassification() }.Concat(indicators).ToArray());
		}

		private void Trade(ChartControl chart, bool atAsk, double price, long volume)
		{
			// At the ask the bid sits a tick under the price, at the bid the ask a tick over, so
			// the classification counts the trade on that side.
			TestChart.Live(chart, atAsk ? price - 0.25 : price, atAsk ? price : price + 0.25, price, volume, _time = _time.AddSeconds(1));
		}

		/// <summary>Trades of 39, 30, 20, 10 one tick apart away from 4500.75 (up at the ask or down at the bid), then one back at 4500.75.</summary>
		private void Fade(ChartControl chart, bool up)
		{
			int[] volumes = { 39, 30, 20, 10 };
			for (int i = 0; i < volumes.Length; i++)
				Trade(chart, up, 4500.75 + (up ? 0.25 : -0.25) * i, volumes[i]);
			Trade(chart, !up, 4500.75, 1);
		}

		[Fact]
		public void AutoExhaustionIsMarkedWhereVolumeFadesIntoTheHighOrLow()
		{
			// An up fade is expected to mark exhaustion at the high only, a down fade at the low
			// only.
			foreach (bool up in new[] { true, false })
			{
				TORDETORExhaustion exa = new TORDETORExhaustion();
				Fade(Chart(exa), up);

				Assert.Equal(up, exa.ExhaustionHigh[0]);
				Assert.Equal(!up, exa.ExhaustionLow[0]);
			}
		}

		[Fact]
		public void UserDefinedExhaustionFollowsThePatternRowsFromTheExtreme()
		{
			TORDETORExhaustionPattern pattern = new TORDETORExhaustionPattern(2);
			// from the high down: no bid and a strong ask at the top, a negative bid below it
			pattern.PatternHigh[0].Bid = TORDETORPatternType.ZERO;
			pattern.PatternHigh[0].Ask = TORDETORPatternType.STRONG;
			pattern.PatternHigh[1].Bid = TORDETORPatternType.NEGETIVETOWEAK;
			// from the low up: a weak bid with a strong ask at the bottom, a positive ask above it
			pattern.PatternLow[0].Bid = TORDETORPatternType.WEAK;
			pattern.PatternLow[0].Ask = TORDETORPatternType.STRONG;
			pattern.PatternLow[1].Ask = TORDETORPatternType.POSITIVETOSTRONG;
			TORDETORExhaustion exa = new TORDETORExhaustion();
			ChartControl chart = Chart(exa);
			// Logic and pattern are set after the build, so they must apply to the trades that
			// follow.
			exa.EXALogic = EXAMOALogic.UserDefined;
			exa.ExhaustionPattern = pattern;
			Fade(chart, true);
			Assert.True(exa.ExhaustionHigh[0]);
			Assert.True(exa.ExhaustionLow[0]);

			// A bid of 5 at the high 4501.5 gives the top row bid volume, which breaks the ZERO
			// bid the high pattern needs, while the low pattern still holds.
			Trade(chart, false, 4501.5, 5);
			Assert.False(exa.ExhaustionHigh[0]);
			Assert.True(exa.ExhaustionLow[0]);
		}

		[Fact]
		public void MarkedExhaustionIsBoxedAndCutsTheWickOnceTheProbeIsSeen()
		{
			Func<Color, bool> box = c => c.ToArgb() == Color.Magenta.ToArgb();
			Func<Color, bool> wick = c => c.ToArgb() == Color.Orange.ToArgb();
			TORDETORDataClassification ninja = new TORDETORDataClassification();
			ninja.WickDown = new Pen(Color.Orange, 2);
			TORDETORExhaustion exa = new TORDETORExhaustion();
			exa.ShowAfterProbe = true;
			exa.ExhaustionHighColor = new Pen(Color.Magenta, 2);
			ChartControl chart = TestChart.Build(TestChart.NewBars(2), History, ninja, exa);
			Fade(chart, true);
			// ShowAfterProbe keeps the box hidden until the probe is seen.
			Assert.Equal(0, TestChart.CountPixels(TestChart.Paint(chart), box));

			// the probe is seen on the tick after the low is six ticks under the high
			for (double price = 4500.5; price >= 4499.75; price -= 0.25)
				Trade(chart, false, price, 1);
			Bitmap marked = TestChart.Paint(chart);
			Assert.True(TestChart.CountPixels(marked, box) > 0);

			// Without the exhaustion indicator the box goes and the down wick paints more orange,
			// so the marked wick was drawn shorter.
			chart.RemoveIndicator(exa);
			Bitmap unmarked = TestChart.Paint(chart);
			Assert.Equal(0, TestChart.CountPixels(unmarked, box));
			Assert.True(TestChart.CountPixels(unmarked, wick) > TestChart.CountPixels(marked, wick));
		}

		[Fact]
		public void AutoMomentumIsFoundWhereVolumeGrowsTowardsTheClose()
		{
			foreach (bool up in new[] { true, false })
			{
				TORDETORMomentum moa = new TORDETORMomentum();
				Fade(Chart(moa), up);

				// An up fade gives selling momentum at 4501 and no buying; a down fade gives
				// buying at 4500.5 and no selling.
				Assert.Equal(up ? new[] { 4501d } : new double[0], moa.SellingMomentum);
				Assert.Equal(up ? new double[0] : new[] { 4500.5 }, moa.BuyingMomentum);
			}
		}

		[Fact]
		public void MomentumMapDialogGivesTheUserDefinedPatternOnOkAndKeepsTheOldOnCancel()
		{
			TORDETORMomentum moa = new TORDETORMomentum();
			// The default user-defined pattern finds no selling momentum in the same fade.
			moa.MOALogic = EXAMOALogic.UserDefined;
			ChartControl chart = Chart(moa);
			Fade(chart, true);
			Assert.Empty(moa.SellingMomentum);
			TORDETORMomentumPattern old = moa.MomentumPattern;

			// one row: a strong bid sells, buying needs a zero ask
			TORDETORMomentumPattern edited = EditMomentum(moa, dialog =>
			{
				((NumericUpDown)dialog.Controls.Find("nudRows", true)[0]).Value = 1;
				((Button)dialog.Controls.Find("btnSet", true)[0]).PerformClick();
				((ComboBox)dialog.Controls.Find("SMBid", true)[0]).SelectedValue = TORDETORPatternType.STRONG;
				((ComboBox)dialog.Controls.Find("BMAsk", true)[0]).SelectedValue = TORDETORPatternType.ZERO;
				return "btnOk";
			});
			// Cells left untouched stay ANY, as the selling ask shows.
			Assert.Equal(1, edited.Rows);
			Assert.Equal(TORDETORPatternType.STRONG, edited.PatternSelling[0].Bid);
			Assert.Equal(TORDETORPatternType.ANY, edited.PatternSelling[0].Ask);

			// Cancel leaves the pattern object edited on OK in place, which is not the default one
			// from before.
			Assert.Same(edited, EditMomentum(moa, dialog =>
			{
				((ComboBox)dialog.Controls.Find("SMBid", true)[0]).SelectedValue = TORDETORPatternType.WEAK;
				return "btnCancel";
			}));
			Assert.True(old != edited);

			// bid 50 at 4501 over the ask 20 above it: (50 - 20) / 20 is strong
			Trade(chart, false, 4501, 50);
			Assert.Equal(new[] { 4501d }, moa.SellingMomentum);
			Assert.Empty(moa.BuyingMomentum);
		}

		[Fact]
		public void MomentumPatternsCompareWithNullWithoutThrowing()
		{
			TORDETORMomentumPattern pattern = new TORDETORMomentumPattern(3);
			// Null on either side of == and != must give an answer, not an exception.
			Assert.False(pattern == null);
			Assert.True(pattern != null);
			Assert.False(null == pattern);
		}

		[Fact]
		public void AMomentumPatternEqualsNoNullNorOtherObject()
		{
			TORDETORMomentumPattern pattern = new TORDETORMomentumPattern(3);
			Assert.False(pattern.Equals(null));
			Assert.False(pattern.Equals(new TORDETORExhaustionPattern(3)));
		}

		[Fact]
		public void ExhaustionPatternsCompareWithNullWithoutThrowing()
		{
			TORDETORExhaustionPattern pattern = new TORDETORExhaustionPattern(3);
			Assert.False(pattern == null);
			Assert.True(pattern != null);
			Assert.False(null == pattern);
		}

		/// <summary>Opens the "Momentum" property's editor as the indicator dialog does, acts on the dialog and presses the button named.</summary>
		private static TORDETORMomentumPattern EditMomentum(TORDETORMomentum moa, Func<TORDETORMomentumDialog, string> act)
		{
			// The editor is found through TypeDescriptor from the property's attributes, as the
			// property grid finds it.
			PropertyDescriptor property = TypeDescriptor.GetProperties(moa)["MomentumPattern"];
			UITypeEditor editor = (UITypeEditor)property.GetEditor(typeof(UITypeEditor));
			// EditValue shows the dialog modally, so a timer polls for it and presses the button
			// from inside the dialog's message loop.
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				TORDETORMomentumDialog dialog = Application.OpenForms.OfType<TORDETORMomentumDialog>().FirstOrDefault();
				if (dialog == null || !dialog.Visible)
					return;
				timer.Stop();
				((Button)dialog.Controls.Find(act(dialog), true)[0]).PerformClick();
			};
			timer.Start();
			object value = editor.EditValue(null, new EditorService(), moa.MomentumPattern);
			timer.Dispose();
			// The result is written back through the descriptor, as the grid does after an edit.
			property.SetValue(moa, value);
			return moa.MomentumPattern;
		}

		/// <summary>
		/// Supplies only IWindowsFormsEditorService; the drop-down calls do nothing, since this
		/// editor opens a form with ShowDialog.
		/// </summary>
		private class EditorService : IServiceProvider, IWindowsFormsEditorService
		{
			public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
			public void CloseDropDown() { }
			public void DropDownControl(Control control) { }
			public DialogResult ShowDialog(Form dialog) { return dialog.ShowDialog(); }
		}

		[Fact]
		public void AudioAlertPlaysTheChosenFileOncePerNewMarkInRealTime()
		{
			TORDETORExhaustion exa = new TORDETORExhaustion { AudioAlert = true, AudioFileFullName = "exa-alert.wav" };
			TORDETORMomentum moa = new TORDETORMomentum { AudioAlert = true, AudioFileFullName = "moa-alert.wav" };
			// AudioAlert is left unset here, and the test expects this file never to play.
			TORDETORMomentum silent = new TORDETORMomentum { AudioFileFullName = "silent-alert.wav" };
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(TextWriter.Synchronized(output));
			try
			{
				ChartControl chart = Chart(exa, moa, silent);
				Fade(chart, true);
				// Two paints and a further trade must not replay a sound: each alerting
				// indicator's file is expected exactly once.
				TestChart.Paint(chart);
				TestChart.Paint(chart);
				Trade(chart, false, 4500.75, 1);
				TestChart.Paint(chart);
			}
			finally
			{
				Console.SetOut(console);
			}
			// Only console lines starting with "PlaySound: " count, trimmed of the carriage return
			// a Windows newline leaves.
			string[] played = output.ToString().Split('\n').Where(l => l.StartsWith("PlaySound: ")).Select(l => l.Trim()).ToArray();
			Assert.Equal(1, played.Count(l => l == "PlaySound: exa-alert.wav"));
			Assert.Equal(1, played.Count(l => l == "PlaySound: moa-alert.wav"));
			Assert.DoesNotContain("PlaySound: silent-alert.wav", played);
		}
	}
}
