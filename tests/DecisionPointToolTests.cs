/*
 * Tests the decision point tool, which draws price lines from a plan file and edits them in a grid
 * dialog docked beside the chart. Open writes the plan text to a temp file, shows a chart in a
 * real window and adds the tool. Helpers then click toolbar buttons, raise the grid's protected
 * row events by reflection, answer file dialogs from a timer and read the tool's DPTLines back as
 * text. Lines are checked by pixels that change between paints with and without them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using NinjaTrader.TORDETOR;
using Xunit;

namespace TORDETOR.Tests
{
	public class DecisionPointToolTests : IDisposable
	{
		/// <summary>
		/// Up six ticks and back four, as in the chart tests, so 4500.5 to 4501.5 all lie inside
		/// the candle range.
		/// </summary>
		private static readonly double[] History = { 4500, 4500.25, 4500.5, 4500.75, 4501, 4501.25, 4501.5, 4501.75, 4501.5, 4501.25, 4501, 4500.75 };
		/// <summary>
		/// Three levels in the record forms the loader reads: price, colour, notes; the same with
		/// an index; and price, colour, style, notes, index. The last record holds the plan's
		/// notes.
		/// </summary>
		private const string Plan = "4501.50,Blue,Top|4501.00,Green,Middle,4|4500.50,Red,Dash,Bottom,7|Notes of the plan";
		/// <summary>
		/// GetTempFileName creates the file at once; xUnit makes a new instance for each test and
		/// calls Dispose after it, which deletes the file.
		/// </summary>
		private readonly string _planFile = Path.GetTempFileName();
		private Form _window;
		private ChartControl _chart;
		private TORDETORDecisionPointTool _dpt;

		public void Dispose()
		{
			if (_window != null)
				_window.Dispose();
			File.Delete(_planFile);
		}

		/// <summary>A chart in its chart window, as NinjaTrader shows it, with " TORDETOR/DPT" added on the plan file.</summary>
		private TORDETORDecisionPointTool Open(string plan, double tickSize = 0.25, Action<TORDETORDecisionPointTool> settings = null)
		{
			File.WriteAllText(_planFile, plan);
			Bars bars = TestChart.NewBars(4);
			// A tick size of 0.03125 lets prices written in thirty-seconds, such as 112'08, be
			// read.
			bars.Instrument.MasterInstrument.TickSize = tickSize;
			_chart = TestChart.Build(bars, History, new TORDETORDataClassification());
			// The chart fills a shown form so the dialog can dock beside it and paints use real
			// sizes.
			_chart.Dock = DockStyle.Fill;
			// A second Open in one test disposes the earlier window first.
			if (_window != null)
				_window.Dispose();
			_window = new Form { Size = new Size(1200, 640) };
			_window.Controls.Add(_chart);
			_window.Show();
			// PlanFile and any settings are applied before AddIndicator, so the tool starts with
			// them.
			_dpt = new TORDETORDecisionPointTool { PlanFile = _planFile };
			if (settings != null)
				settings(_dpt);
			_chart.AddIndicator(_dpt);
			return _dpt;
		}

		private void Click(string button)
		{
			((ToolStrip)_chart.Controls["tsrTool"]).Items[button].PerformClick();
		}

		/// <summary>
		/// The dialog is found on the window by name and is absent while hidden, so Grid throws
		/// until btnParamWindow has been clicked.
		/// </summary>
		private OFADPTDialog Dialog { get { return (OFADPTDialog)_window.Controls["dtpDialog"]; } }
		private DataGridView Grid { get { return (DataGridView)Dialog.Controls["grdDptEntry"]; } }

		/// <summary>What the grid raises as the user leaves a row (Mono's grid raises neither row event).</summary>
		private bool LeaveRow(int row)
		{
			// RowValidated follows only if validation is not cancelled, the grid's own order; the
			// result tells whether the row was accepted.
			DataGridViewCellCancelEventArgs validating = new DataGridViewCellCancelEventArgs(0, row);
			Raise("OnRowValidating", validating);
			if (!validating.Cancel)
				Raise("OnRowValidated", new DataGridViewCellEventArgs(0, row));
			return !validating.Cancel;
		}

		private void Raise(string method, EventArgs e)
		{
			// The row events' On methods are protected on DataGridView, so reflection calls them
			// on the dialog's grid.
			typeof(DataGridView).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Grid, new object[] { e });
		}

		/// <summary>A row typed into the grid: its price, then the row left.</summary>
		private bool AddRow(string price)
		{
			int row = Grid.Rows.Add();
			Grid["colPrice", row].Value = price;
			return LeaveRow(row);
		}

		/// <summary>Answers the next file dialog with the file name, as the user would, or cancels it (null).</summary>
		private static void AnswerFileDialog(string fileName)
		{
			// The file dialog blocks the click that opens it, so a timer on the UI thread waits
			// for a new visible form other than the current last one.
			Form owner = Application.OpenForms.Cast<Form>().Last();
			Timer timer = new Timer { Interval = 200 };
			timer.Tick += delegate
			{
				Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != owner && f.Visible);
				if (dialog == null)
					return;
				timer.Stop();
				if (fileName != null)
					Find<ComboBox>(dialog).First(c => !c.Text.Contains("(")).Text = fileName;
				// Save or Open accepts, whichever the dialog shows; a null name presses Cancel.
				Find<Button>(dialog).First(b => fileName == null ? b.Text == "Cancel" : b.Text == "Save" || b.Text == "Open").PerformClick();
			};
			timer.Start();
		}

		private static IEnumerable<T> Find<T>(Control parent) where T : Control
		{
			// Walks the whole control tree depth first, yielding a match before its children.
			foreach (Control control in parent.Controls)
			{
				if (control is T)
					yield return (T)control;
				foreach (T child in Find<T>(control))
					yield return child;
			}
		}

		private string Lines()
		{
			// Each level reads as price, colour name, style, notes and index, ordered by index,
			// for example 4501.5,Blue,Solid,Top,0.
			return string.Join("|", _dpt.DPTLines.OrderBy(l => l.Index).Select(l => string.Join(",", l.Price, l.Color.Name, l.Style, l.Notes, l.Index)));
		}

		/// <summary>How many pixels of a row (or of a column's band around a price) change when the price lines are shown.</summary>
		private int LinePixels(Bitmap shown, Bitmap hidden, Func<Point, bool> where)
		{
			int count = 0;
			for (int x = 0; x < shown.Width; x++)
				for (int y = 0; y < shown.Height; y++)
					if (where(new Point(x, y)) && shown.GetPixel(x, y) != hidden.GetPixel(x, y))
						count++;
			return count;
		}

		[Fact]
		public void LoaderReadsEachRecordFormAndThirtySecondsPrices()
		{
			// Records without an index get 0 and records without a style read as Solid; prices
			// print as doubles, so 4501.50 becomes 4501.5.
			Open(Plan);
			Assert.Equal("4501.5,Blue,Solid,Top,0|4501,Green,Solid,Middle,4|4500.5,Red,Dash,Bottom,7", Lines());

			// 112'08 is 112 and 8/32, that is 112.25, and 112'16 is 112.5.
			Open("112'08,Blue,Quarter|112'16,Red,Dash,Half,1", 0.03125);
			Assert.Equal("112.25,Blue,Solid,Quarter,0|112.5,Red,Dash,Half,1", Lines());
		}

		[Fact]
		public void PlanLinesAreDrawnWithLabelsPerAlignmentAndHighlight()
		{
			Open(Plan, settings: d => d.LevelBandHighlight = false);
			// Two clicks hide then show the lines, giving a paint without them to compare; more
			// than half the canvas width changing along the row of 4501 shows a line drawn across.
			Click("btnPriceLines");
			Bitmap hidden = TestChart.Paint(_chart);
			Click("btnPriceLines");
			Bitmap thin = TestChart.Paint(_chart);
			int y = _chart.GetYByValue(_chart.Bars, 4501), middle = _chart.CanvasRight / 2;
			Assert.True(LinePixels(thin, hidden, p => p.Y == y) > _chart.CanvasRight / 2);

			// With the highlight on, more pixels change within ten pixels of the line at
			// mid-canvas than with the thin line alone.
			_dpt.LevelBandHighlight = true;
			Func<Point, bool> band = p => p.X == middle && Math.Abs(p.Y - y) < 10;
			Assert.True(LinePixels(TestChart.Paint(_chart), hidden, band) > LinePixels(thin, hidden, band));

			_dpt.DPTLabelAlignment = DPTLabelAlignment.DoNotShow;
			Bitmap unlabelled = TestChart.Paint(_chart);
			// Each label alignment must change pixels on its own half of the canvas and none on
			// the other.
			foreach (DPTLabelAlignment alignment in new[] { DPTLabelAlignment.PriceNoteOnLeft, DPTLabelAlignment.PriceNoteOnRight })
			{
				_dpt.DPTLabelAlignment = alignment;
				Bitmap labelled = TestChart.Paint(_chart);
				bool left = alignment == DPTLabelAlignment.PriceNoteOnLeft;
				Assert.True(LinePixels(labelled, unlabelled, p => p.X < middle == left) > 100);
				Assert.Equal(0, LinePixels(labelled, unlabelled, p => p.X < middle != left));
			}
		}

		[Fact]
		public void ParameterWindowDocksBesideTheChartPerTheSettingAndHides()
		{
			// LeftToRight docks the dialog on the left with the chart starting at its right edge;
			// the grid shows the three prices as text and a null for the empty new row.
			Open(Plan, settings: d => d.PlanAttachTo = Alignment.LeftToRight);
			Assert.NotNull(((ToolStrip)_chart.Controls["tsrTool"]).Items["btnParamWindow"].Image);
			Click("btnParamWindow");
			Assert.Equal(DockStyle.Left, Dialog.Dock);
			Assert.Equal(Dialog.Right, _chart.Left);
			Assert.Equal(new object[] { "4501.50", "4501.00", "4500.50", null }, Grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["colPrice"].Value));

			// Hiding removes the dialog, and the chart takes the window's full width again.
			Click("btnParamWindow");
			Assert.Null(_window.Controls["dtpDialog"]);
			Assert.Equal(_window.ClientSize.Width, _chart.Width);

			_dpt.PlanAttachTo = Alignment.RightToLeft;
			Click("btnParamWindow");
			Assert.Equal(DockStyle.Right, Dialog.Dock);
			Assert.Equal(Dialog.Left, _chart.Right);
		}

		[Fact]
		public void AddingARowDrawsANewLineAndDeletingItRemovesIt()
		{
			Open(Plan);
			Click("btnParamWindow");
			Bitmap before = TestChart.Paint(_chart);

			// A row with only a price gets Red, Solid, empty notes and index 8, after the plan's
			// highest index 7.
			Assert.True(AddRow("4500.75"));
			Assert.Contains("4500.75,Red,Solid,,8", Lines());
			int y = _chart.GetYByValue(_chart.Bars, 4500.75);
			Assert.True(LinePixels(TestChart.Paint(_chart), before, p => p.Y == y) > _chart.CanvasRight / 2);

			// Rows[3] is the added row; the tool drops its line on OnUserDeletingRow, raised by
			// hand before removal as a user delete would, and the paint then matches the one
			// before the row was added.
			DataGridViewRow row = Grid.Rows[3];
			Raise("OnUserDeletingRow", new DataGridViewRowCancelEventArgs(row));
			Grid.Rows.Remove(row);
			Assert.DoesNotContain("4500.75", Lines());
			Assert.Equal(0, LinePixels(TestChart.Paint(_chart), before, p => true));
		}

		[Fact]
		public void GridRefusesAPriceThatIsNotANumberOrNotOnTheTickSize()
		{
			Open(Plan);
			Click("btnParamWindow");

			// "45OO.25" holds letters and is no number; 4500.10 parses but is not a multiple of
			// 0.25. Both keep an error on the row and add no line.
			Assert.False(AddRow("45OO.25"));
			Assert.Equal("Please enter a valid numeric value", Grid.Rows[3].ErrorText);
			Grid["colPrice", 3].Value = "4500.10";
			Assert.False(LeaveRow(3));
			Assert.Equal("Price is not multiplier of tick size. (TickSize = 0.25)", Grid.Rows[3].ErrorText);
			Assert.Equal(3, _dpt.DPTLines.Count);
		}

		[Fact]
		public void SaveAsWritesThePlanAndLoadReadsItBack()
		{
			string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".otp");
			Open(Plan);
			Click("btnParamWindow");
			AddRow("4500.75");

			// The answer is queued before the click, because the click blocks until the save
			// dialog closes.
			AnswerFileDialog(saved);
			((Button)Dialog.Controls["btnSave"]).PerformClick();
			string[] records = File.ReadAllText(saved).Split('|');
			Assert.Equal("Notes of the plan", records.Last());
			// The record order in the file is not checked, so records are sorted before comparing;
			// prices keep two decimals in the file.
			Assert.Equal(new[] { "4500.50,Red,Dash,Bottom,7", "4500.75,Red,Solid,,8", "4501.00,Green,Solid,Middle,4", "4501.50,Blue,Solid,Top,0" }, records.Take(4).OrderBy(r => r));

			string written = Lines();
			// A row deleted after saving must come back on load, with the saved levels and five
			// grid rows, four levels plus the new row.
			Raise("OnUserDeletingRow", new DataGridViewRowCancelEventArgs(Grid.Rows[0]));
			Grid.Rows.RemoveAt(0);
			AnswerFileDialog(saved);
			((Button)Dialog.Controls["btnLoad"]).PerformClick();
			Assert.Equal(written, Lines());
			Assert.Equal(5, Grid.Rows.Count);
			Click("btnParamWindow");
			// Hiding the dialog after a load leaves PlanFile pointing at the loaded file.
			Assert.Equal(saved, _dpt.PlanFile);
			File.Delete(saved);
		}

		[Fact]
		public void NotesWithCommasAndBarsAreSavedAndReadBackWhole()
		{
			string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".otp");
			Open(Plan);
			Click("btnParamWindow");
			// Commas in a level's notes, and commas and a '|' in the plan notes, must survive a
			// save and reload whole.
			Grid["colNotes", 0].Value = "Top, first";
			Dialog.Controls["txtNotes"].Text = "Sell 4501.50, buy 4500.50 | else wait";

			AnswerFileDialog(saved);
			((Button)Dialog.Controls["btnSave"]).PerformClick();
			Click("btnReload");
			Assert.Contains("4501.5,Blue,Solid,Top, first,0", Lines());
			Assert.Equal("Sell 4501.50, buy 4500.50 | else wait", Dialog.Controls["txtNotes"].Text);
			File.Delete(saved);
		}

		[Fact]
		public void CancellingLoadKeepsTheEditedLevels()
		{
			Open(Plan);
			Click("btnParamWindow");
			AddRow("4500.75");

			// Cancelling the open dialog keeps the added level in the tool and the grid.
			AnswerFileDialog(null);
			((Button)Dialog.Controls["btnLoad"]).PerformClick();
			Assert.Contains("4500.75", Lines());
			Assert.Equal(5, Grid.Rows.Count);
		}

		[Fact]
		public void ReloadRereadsThePlanFile()
		{
			Open(Plan);
			Click("btnParamWindow");
			// The file changes outside the tool; btnReload must replace the lines and the grid
			// from it, the price shown as written.
			File.WriteAllText(_planFile, "4500.75,Orange,Dot,Changed,2|New notes");

			Click("btnReload");
			Assert.Equal("4500.75,Orange,Dot,Changed,2", Lines());
			Assert.Equal("4500.75", Grid["colPrice", 0].Value);
		}
	}
}
