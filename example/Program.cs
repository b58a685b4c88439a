// The example host: does NinjaTrader's part for one chart. It loads the add-on's bars types and chart styles, builds
// the chosen bars from a tick file's history, starts the chosen indicators, replays the last ticks as live market
// data (Bid, Ask, Last) with the depth file's updates, and shows the chart with a property grid, or saves it as a PNG.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;

namespace Example
{
	public static class Program
	{
		private static readonly Dictionary<string, string> _options = new Dictionary<string, string>();
		private static ApplicationContext _window;

		private static string Option(string name, string value)
		{
			string given;
			return _options.TryGetValue(name, out given) ? given : value;
		}

		[STAThread]
		public static int Main(string[] args)
		{
			for (int i = 0; i + 1 < args.Length; i += 2)
				_options[args[i].TrimStart('-')] = args[i + 1];
			if (!_options.ContainsKey("ticks"))
			{
				Console.WriteLine("usage: Example.exe --ticks FILE [--depth FILE] [--symbol ES] [--tick-size 0.25] [--point-value 50]\n" +
					"  [--bars \"TORDETOR™ Bars\"|Tick|Minute] [--value N] [--probe 6] [--rotation 4] [--data-type 2] [--live 300]\n" +
					"  [--indicators TORDETORDataClassification,...] [--set Indicator.Property=value;...] [--add A,...] [--click btnSC,...] [--chart-clicks x,y;...]\n" +
					"  [--width 1400] [--height 800] [--bars-back 0] [--png chart.png]");
				return 2;
			}
			foreach (Type type in new[] { typeof(TORDETORBarsType), typeof(BarsType) }.SelectMany(t => t.Assembly.GetTypes()))
				if (!type.IsAbstract && (typeof(BarsType).IsAssignableFrom(type) || typeof(ChartStyle).IsAssignableFrom(type)))
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);

			ChartHost host = new ChartHost();
			string png = Option("png", null);
			try
			{
				Form form = host.Build();
				if (png == null)
				{
					Application.Run(_window = new ApplicationContext(Windowed(host, form)));
					return 0;
				}
				host.ReplayLive(false);
			}
			catch (ArgumentException e)
			{
				return Refused(e);
			}
			host.WaitForIQFeed();
			using (Bitmap bitmap = host.Paint())
				bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
			Console.WriteLine("saved " + png + ": " + host.Bars.Count + " bars");
			host.Close();
			return 0;
		}

		/// <summary>An option the chart cannot take: its message, and exit code 2.</summary>
		private static int Refused(ArgumentException e)
		{
			Console.Error.WriteLine(e.Message);
			return 2;
		}

		/// <summary>The chart's window: replays the live ticks once shown, removes the indicators once closed.</summary>
		private static Form Windowed(ChartHost host, Form form)
		{
			form.Shown += delegate
			{
				try
				{
					host.ReplayLive(true);
				}
				catch (ArgumentException e)
				{
					Environment.Exit(Refused(e));
				}
			};
			form.FormClosed += delegate { host.Close(); };
			return form;
		}

		/// <summary>One chart: its bars, its chart control with the indicators, the ticks and depth it replays.</summary>
		private class ChartHost
		{
			private List<string[]> _ticks, _depth;
			private int _live, _depthIndex;
			private Form _form;

			public ChartControl Chart { get; private set; }
			public Bars Bars { get; private set; }

			public Form Build()
			{
				_ticks = File.ReadAllLines(Option("ticks", null)).Where(l => l.Trim().Length > 0).Select(l => l.Split(',')).ToList();
				_depth = _options.ContainsKey("depth") ? File.ReadAllLines(Option("depth", null)).Where(l => l.Trim().Length > 0).Select(l => l.Split(',')).ToList() : new List<string[]>();
				_live = Math.Min(_ticks.Count, int.Parse(Option("live", "300")));

				MasterInstrument master = new MasterInstrument(Option("symbol", "ES"), (InstrumentType)Enum.Parse(typeof(InstrumentType), Option("instrument-type", "Future")),
					Number(Option("tick-size", "0.25")), Number(Option("point-value", "50")));
				master.SetProviderName(Provider.IQFeed, "@" + master.Name);
				Instrument instrument = new Instrument(master, DateTime.ParseExact(Option("expiry", "2027-03-19"), "yyyy-MM-dd", CultureInfo.InvariantCulture));

				string barsName = Option("bars", "TORDETOR™ Bars");
				BarsType prototype = BarsType.Registered.First(b => b.DisplayName.Trim() == barsName || b.GetType().Name == barsName);
				BarsType barsType = (BarsType)prototype.Clone();
				ChartStyle chartStyle = ChartStyle.Registered.First(c => barsType.ChartStyleTypesSupported.Contains(c.ChartStyleType) && c.ChartStyleType != ChartStyleType.Box);
				chartStyle = (ChartStyle)ChartStyle.Registered.First(c => c.DisplayName == Option("chart-style", chartStyle.DisplayName)).Clone();
				Period period = new Period(prototype.PeriodType, barsType.DefaultValue);
				DateTime from = Time(_ticks[0][0]).Date;
				string[] session = Option("session", "09:30-16:15").Split('-');
				Bars = new Bars(instrument, period, new Session(TimeSpan.Parse(session[0]), TimeSpan.Parse(session[1])), barsType, chartStyle, from, Time(_ticks[_ticks.Count - 1][0]));
				barsType.ApplyDefaults(Bars.BarsData);
				period.Value = int.Parse(Option("value", Option("probe", period.Value.ToString())));
				period.Value2 = int.Parse(Option("rotation", period.Value2.ToString()));
				period.BasePeriodValue = int.Parse(Option("data-type", "2"));

				Chart = new ChartControl(Bars) { Dock = DockStyle.Fill, BarsBack = int.Parse(Option("bars-back", "0")) };
				// the chart window, as NinjaTrader's: the chart fills it and add-ons dock their panels into it beside the chart
				Form chartWindow = new Form { TopLevel = false, FormBorderStyle = FormBorderStyle.None, Dock = DockStyle.Fill, Visible = true };
				chartWindow.Controls.Add(Chart);
				if (period.BasePeriodValue != 1 || !(barsType is TORDETORBarsType))
					foreach (string[] tick in _ticks.Take(_ticks.Count - _live))
						barsType.Add(Bars, Number(tick[3]), Number(tick[3]), Number(tick[3]), Number(tick[3]), Time(tick[0]), long.Parse(tick[4]), false);
				foreach (string[] tick in _ticks.Take(_ticks.Count - _live))
					Chart.AddTickToAddedSeries(Number(tick[3]), Time(tick[0]), long.Parse(tick[4]), false);

				PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Right, Width = 330 };
				ComboBox selector = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
				selector.Items.Add(new PeriodView(barsType, period));
				foreach (string name in Option("indicators", "TORDETORDataClassification").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					IndicatorBase indicator = (IndicatorBase)Activator.CreateInstance(typeof(TORDETORDataClassification).Assembly.GetType("NinjaTrader.Indicator." + name, true));
					Chart.AddIndicator(indicator);
					selector.Items.Add(indicator);
				}
				ApplySettings(name => name == "Period" ? (object)period : Chart.Indicators.FirstOrDefault(i => i.GetType().Name == name));
				foreach (IndicatorBase indicator in Chart.Indicators)
					GridView.Attach(indicator);
				Chart.StartIndicators();
				selector.SelectedIndexChanged += delegate { grid.SelectedObject = selector.SelectedItem; };
				selector.SelectedIndex = Math.Min(1, selector.Items.Count - 1);
				// NinjaTrader applies an indicator's new settings by starting it again: it then draws with them;
				// a new data series reloads the chart's bars with the new period and starts the indicators again on them
				grid.PropertyValueChanged += delegate
				{
					IndicatorBase indicator = grid.SelectedObject as IndicatorBase;
					if (indicator == null)
					{
						Reload(period);
						return;
					}
					Chart.ReloadIndicator(indicator);
					Chart.Refresh();
				};

				_form = new Form { Text = "TORDETOR example: " + instrument.FullName + " " + barsType.ToString(period), Width = int.Parse(Option("width", "1400")), Height = int.Parse(Option("height", "800")) };
				Panel side = new Panel { Dock = DockStyle.Right, Width = 330 };
				side.Controls.Add(grid);
				side.Controls.Add(selector);
				grid.Dock = DockStyle.Fill;
				_form.Controls.Add(chartWindow);
				_form.Controls.Add(side);
				_form.CreateControl();
				chartWindow.Size = Chart.Size = new Size(_form.ClientSize.Width - side.Width, _form.ClientSize.Height);
				Chart.PerformLayout();
				return _form;
			}

			/// <summary>The chart built again from the tick file with the new period and the other options it was started with, in a new window.</summary>
			private void Reload(Period period)
			{
				_options["value"] = period.Value.ToString();
				_options["rotation"] = period.Value2.ToString();
				_options["data-type"] = period.BasePeriodValue.ToString();
				_options["set"] = string.Join(";", Option("set", "").Split(';').Where(s => !s.StartsWith("Period.")));
				ChartHost host = new ChartHost();
				_window.MainForm = Windowed(host, host.Build());
				_window.MainForm.Show();
				_form.Close();
			}

			/// <summary>The chart panel painted into a bitmap (Mono's DrawToBitmap gives a blank one).</summary>
			public Bitmap Paint()
			{
				Bitmap bitmap = new Bitmap(Chart.ChartPanel.Width, Chart.ChartPanel.Height);
				using (Graphics graphics = Graphics.FromImage(bitmap))
					Chart.PaintChart(graphics, new Rectangle(Point.Empty, bitmap.Size));
				return bitmap;
			}

			/// <summary>With Data Type 1 the bars come from IQFeed: the first paint asks for the history, then live ticks come.</summary>
			public void WaitForIQFeed()
			{
				TORDETORBarsType tordetor = Bars.BarsType as TORDETORBarsType;
				if (tordetor == null || Bars.Period.BasePeriodValue != 1)
					return;
				Paint().Dispose();
				for (int wait = 0; wait < 300 && !tordetor.IsHistoricalDownloadCompleted; wait++)
					Thread.Sleep(100);
				Thread.Sleep(int.Parse(Option("wait", "5")) * 1000);
			}

			/// <summary>The --set values for the owners found by name (indicators not on the chart yet are skipped).</summary>
			private static void ApplySettings(Func<string, object> owners)
			{
				foreach (string setting in Option("set", "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = setting.Split(new[] { '=' }, 2);
					string[] target = parts[0].Split('.');
					object owner = owners(target[0]);
					if (owner == null)
						continue;
					PropertyDescriptor property = TypeDescriptor.GetProperties(owner)[target[1]];
					if (property == null)
						throw new ArgumentException("--set " + setting + ": " + owner.GetType().Name + " has no property " + target[1]);
					try
					{
						if (property.IsReadOnly) // shown read-only (e.g. the DPT File): set as NinjaTrader restores it from a saved workspace
							owner.GetType().GetProperty(property.Name).SetValue(owner, property.Converter.ConvertFromInvariantString(parts[1]));
						else
							property.SetValue(owner, property.Converter.ConvertFromInvariantString(parts[1]));
					}
					catch (Exception e)
					{
						throw new ArgumentException("--set " + setting + ": refused: " + GridView.Reason(e).Message);
					}
				}
			}

			/// <summary>Replays the live ticks: Bid, Ask and Last to the indicators, then the tick to the bars type, with depth between.</summary>
			public void ReplayLive(bool paced)
			{
				if (Bars.Period.BasePeriodValue == 1 && Bars.BarsType is TORDETORBarsType)
					_live = 0;
				List<string[]> live = _ticks.Skip(_ticks.Count - _live).ToList();
				for (int i = 0; i < live.Count; i++)
				{
					string[] tick = live[i];
					DateTime time = Time(tick[0]);
					ApplyDepth(time);
					Chart.OnMarketData(new MarketDataEventArgs(MarketDataType.Bid, Number(tick[1]), 0, time));
					Chart.OnMarketData(new MarketDataEventArgs(MarketDataType.Ask, Number(tick[2]), 0, time));
					Chart.OnMarketData(new MarketDataEventArgs(MarketDataType.Last, Number(tick[3]), long.Parse(tick[4]), time));
					Bars.BarsType.Add(Bars, Number(tick[3]), Number(tick[3]), Number(tick[3]), Number(tick[3]), time, long.Parse(tick[4]), true);
					Chart.AddTickToAddedSeries(Number(tick[3]), time, long.Parse(tick[4]), true);
					if (i == 0)
						WaitForHistory();
					if (paced)
					{
						Chart.ChartPanel.Refresh();
						Application.DoEvents();
						Thread.Sleep(int.Parse(Option("delay", "20")));
						if (_form.IsDisposed)
							return;
					}
				}
				ApplyDepth(DateTime.MaxValue);
				foreach (string name in Option("add", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					// as a user adds an indicator to the running chart: it starts on the bars (and candles) built so far
					IndicatorBase indicator = (IndicatorBase)Activator.CreateInstance(typeof(TORDETORDataClassification).Assembly.GetType("NinjaTrader.Indicator." + name, true));
					ApplySettings(owner => owner == name ? indicator : null);
					Chart.AddIndicator(indicator);
				}
				foreach (string name in Option("click", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					ToolStripItem button = ((ToolStrip)Chart.Controls["tsrTool"]).Items[name];
					if (button == null)
						throw new ArgumentException("--click " + name + ": the chart has no such button");
					button.PerformClick();
				}
				foreach (string point in Option("chart-clicks", "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				{
					// the user clicks on the chart as painted: paint it, then the left click the panel gets at that point
					Paint().Dispose();
					string[] xy = point.Split(',');
					typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
						.Invoke(Chart.ChartPanel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, int.Parse(xy[0]), int.Parse(xy[1]), 0) });
				}
				Chart.ChartPanel.Refresh();
			}

			/// <summary>The depth file's updates up to the time, to the indicators.</summary>
			private void ApplyDepth(DateTime until)
			{
				for (; _depthIndex < _depth.Count && Time(_depth[_depthIndex][0]) <= until; _depthIndex++)
				{
					string[] d = _depth[_depthIndex];
					Chart.OnMarketDepth(new MarketDepthEventArgs((MarketDataType)Enum.Parse(typeof(MarketDataType), d[1]), (Operation)Enum.Parse(typeof(Operation), d[2]),
						int.Parse(d[3]), Number(d[4]), long.Parse(d[5]), Time(d[0])));
				}
			}

			/// <summary>NinjaTrader's chart waits while a TORDETOR bars type replays its stored history on its own thread.</summary>
			private void WaitForHistory()
			{
				TORDETORBarsType tordetor = Bars.BarsType as TORDETORBarsType;
				if (tordetor == null || _live == _ticks.Count)
					return;
				DateTime lastHistorical = Time(_ticks[_ticks.Count - _live - 1][0]);
				for (int wait = 0; wait < 100 && tordetor.TORDETORLogicObject.LastTickTimeStamp < lastHistorical; wait++)
					Thread.Sleep(100);
			}

			public void Close()
			{
				foreach (IndicatorBase indicator in Chart.Indicators)
					Chart.RemoveIndicator(indicator);
			}
		}

		/// <summary>The Data Series view of a period: the properties its bars type shows, as NinjaTrader's dialog shows them.</summary>
		private class PeriodView : CustomTypeDescriptor
		{
			private readonly BarsType _barsType;
			private readonly Period _period;

			public PeriodView(BarsType barsType, Period period)
			{
				_barsType = barsType;
				_period = period;
			}

			public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) { return GridView.Shown(_barsType.GetProperties(null, _period, attributes)); }
			public override PropertyDescriptorCollection GetProperties() { return GetProperties(null); }
			public override object GetPropertyOwner(PropertyDescriptor pd) { return _period; }
			public override string ToString() { return "Data Series: " + _barsType.ToString(_period); }
		}

		/// <summary>
		/// An indicator's properties (and the data series') as NinjaTrader's dialogs show them in their property grid, for every
		/// reader of the indicator's properties (Mono's grid reads them again from the indicator after a change):
		/// a value that a setter refuses (it throws) is kept out and the setter's message is shown, as .NET's grid
		/// does, where Mono's grid would only drop the value without a word; and the leading "\r"s by which
		/// NinjaTrader orders names and categories (more come first), after which Mono's grid shows no name, are
		/// shown as spaces, which keep the order.
		/// </summary>
		private class GridView : TypeDescriptionProvider
		{
			private GridView(TypeDescriptionProvider parent) : base(parent) { }

			public static void Attach(object component)
			{
				TypeDescriptor.AddProvider(new GridView(TypeDescriptor.GetProvider(component)), component);
			}

			public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
			{
				return new Descriptor(base.GetTypeDescriptor(objectType, instance));
			}

			/// <summary>What a setter threw, out of the reflection wrapper.</summary>
			public static Exception Reason(Exception e)
			{
				while (e is System.Reflection.TargetInvocationException && e.InnerException != null)
					e = e.InnerException;
				return e;
			}

			/// <summary>The properties as the grid shows them.</summary>
			public static PropertyDescriptorCollection Shown(PropertyDescriptorCollection properties)
			{
				return new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>().Select(p => (PropertyDescriptor)new Property(p)).ToArray());
			}

			private static string Shown(string name)
			{
				string trimmed = (name ?? "").TrimStart('\r');
				return new string(' ', (name ?? "").Length - trimmed.Length) + trimmed;
			}

			private class Descriptor : CustomTypeDescriptor
			{
				public Descriptor(ICustomTypeDescriptor parent) : base(parent) { }

				public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
				{
					return Shown(base.GetProperties(attributes));
				}

				public override PropertyDescriptorCollection GetProperties() { return GetProperties(null); }
			}

			private class Property : PropertyDescriptor
			{
				private readonly PropertyDescriptor _inner;

				public Property(PropertyDescriptor inner) : base(inner)
				{
					_inner = inner;
				}

				public override string DisplayName { get { return Shown(_inner.DisplayName); } }
				public override string Category { get { return Shown(_inner.Category); } }
				public override Type ComponentType { get { return _inner.ComponentType; } }
				public override bool IsReadOnly { get { return _inner.IsReadOnly; } }
				public override Type PropertyType { get { return _inner.PropertyType; } }
				public override TypeConverter Converter { get { return _inner.Converter; } }
				public override object GetEditor(Type editorBaseType) { return _inner.GetEditor(editorBaseType); }
				public override bool CanResetValue(object component) { return _inner.CanResetValue(component); }
				public override object GetValue(object component) { return _inner.GetValue(component); }
				public override void ResetValue(object component) { _inner.ResetValue(component); }
				public override bool ShouldSerializeValue(object component) { return _inner.ShouldSerializeValue(component); }

				public override void SetValue(object component, object value)
				{
					try
					{
						_inner.SetValue(component, value);
					}
					catch (Exception e)
					{
						MessageBox.Show(Reason(e).Message, "Property value is not valid", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
		}

		private static double Number(string text)
		{
			return double.Parse(text, CultureInfo.InvariantCulture);
		}

		private static DateTime Time(string text)
		{
			return DateTime.ParseExact(text.Trim(), "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
		}
	}
}
