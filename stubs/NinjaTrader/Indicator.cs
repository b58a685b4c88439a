// Stand-in for NinjaTrader 7 (NinjaTrader.Core.dll), the host program that loads TORDETOR: the indicator base class
// with its life cycle, price series and data series, doing what NinjaTrader does with them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Media;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;

namespace NinjaTrader.Data
{
	/// <summary>Values by bars ago, counted back from the bar being processed.</summary>
	public interface IDataSeries
	{
		double this[int barsAgo] { get; }
		int Count { get; }
	}

	/// <summary>A series with one value for each bar of its owner's bars, read and written by bars ago.</summary>
	public abstract class ValueSeries<T>
	{
		private readonly IndicatorBase _owner;
		private readonly List<T> _values = new List<T>();

		protected ValueSeries(IndicatorBase owner)
		{
			_owner = owner;
		}

		public int Count { get { return _owner.CurrentBar + 1; } }

		public T this[int barsAgo]
		{
			get
			{
				int index = _owner.CurrentBar - barsAgo;
				return index >= 0 && index < _values.Count ? _values[index] : default(T);
			}
		}

		public void Set(T value)
		{
			Set(0, value);
		}

		public void Set(int barsAgo, T value)
		{
			int index = _owner.CurrentBar - barsAgo;
			if (index < 0)
				return;
			while (_values.Count <= index)
				_values.Add(default(T));
			_values[index] = value;
		}

		/// <summary>The value at an absolute bar index, as the chart reads it.</summary>
		public T Get(int index)
		{
			return index >= 0 && index < _values.Count ? _values[index] : default(T);
		}
	}

	public class DataSeries : ValueSeries<double>, IDataSeries
	{
		public DataSeries(IndicatorBase owner) : base(owner) { }
	}

	public class IntSeries : ValueSeries<int>
	{
		public IntSeries(IndicatorBase owner) : base(owner) { }
	}

	public class BoolSeries : ValueSeries<bool>
	{
		public BoolSeries(IndicatorBase owner) : base(owner) { }
	}

	public class StringSeries : ValueSeries<string>
	{
		public StringSeries(IndicatorBase owner) : base(owner) { }
	}

	/// <summary>A price series of a bars object, read by bars ago from the bar being processed.</summary>
	public class PriceSeries : IDataSeries
	{
		private readonly IndicatorBase _owner;
		private readonly Func<Bars, int, double> _read;

		public PriceSeries(IndicatorBase owner, Func<Bars, int, double> read)
		{
			_owner = owner;
			_read = read;
		}

		public double this[int barsAgo] { get { return _read(_owner.Bars, _owner.CurrentBar - barsAgo); } }
		public int Count { get { return _owner.CurrentBar + 1; } }
	}

	public class TimeSeries
	{
		private readonly IndicatorBase _owner;

		public TimeSeries(IndicatorBase owner)
		{
			_owner = owner;
		}

		public DateTime this[int barsAgo] { get { return _owner.Bars.GetTime(_owner.CurrentBar - barsAgo); } }
	}
}

namespace NinjaTrader.Gui.Chart
{
	public enum PlotStyle { Square }

	public enum TextPosition { BottomLeft, BottomRight, Center, TopRight }

	public class Plot
	{
		public Plot(Color color, PlotStyle plotStyle, string name)
		{
			Pen = new Pen(color);
			PlotStyle = plotStyle;
			Name = name;
		}

		public Pen Pen { get; set; }
		public PlotStyle PlotStyle { get; set; }
		public string Name { get; set; }
	}
}

namespace NinjaTrader.Indicator
{
	/// <summary>The category a property is listed under in NinjaTrader's property grids.</summary>
	[AttributeUsage(AttributeTargets.All)]
	public class GridCategoryAttribute : CategoryAttribute
	{
		public GridCategoryAttribute(string category) : base(category) { }
	}

	/// <summary>
	/// The base of every indicator. The chart (the host) calls SetUp, then StartUp once the bars exist, then the
	/// bar, market data and depth events, Plot when it paints, and Terminate when the indicator is removed.
	/// </summary>
	public abstract class IndicatorBase : IDataSeries
	{
		private readonly List<DataSeries> _values = new List<DataSeries>();
		private readonly List<Bars> _barsArray = new List<Bars>();
		private readonly List<Period> _addedPeriods = new List<Period>();
		private IDataSeries _input;
		private long _askVolume, _bidVolume;

		protected IndicatorBase()
		{
			Name = GetType().Name;
			CurrentBar = -1;
			Historical = true;
			CalculateOnBarClose = true;
			AutoScale = true;
			PanelUI = 1;
			Indicators = new List<IndicatorBase>();
			Open = new PriceSeries(this, (b, i) => b.GetOpen(i));
			High = new PriceSeries(this, (b, i) => b.GetHigh(i));
			Low = new PriceSeries(this, (b, i) => b.GetLow(i));
			Close = new PriceSeries(this, (b, i) => b.GetClose(i));
			Volume = new PriceSeries(this, (b, i) => b.GetVolume(i));
			Time = new TimeSeries(this);
		}

		#region Properties
		[Browsable(false), XmlIgnore]
		public string Name { get; set; }
		[Browsable(false), XmlIgnore]
		public Bars Bars { get; set; }
		[Browsable(false), XmlIgnore]
		public Bars[] BarsArray { get { return _barsArray.Count > 0 ? _barsArray.ToArray() : new[] { Bars }; } }
		[Browsable(false), XmlIgnore]
		public ChartControl ChartControl { get; set; }
		[Browsable(false), XmlIgnore]
		public int CurrentBar { get; set; }
		[Browsable(false), XmlIgnore]
		public bool Historical { get; set; }
		[Browsable(false), XmlIgnore]
		public IDataSeries Input { get { return _input ?? Close; } set { _input = value; } }
		[Browsable(false), XmlIgnore]
		public IDataSeries Open { get; private set; }
		[Browsable(false), XmlIgnore]
		public IDataSeries High { get; private set; }
		[Browsable(false), XmlIgnore]
		public IDataSeries Low { get; private set; }
		[Browsable(false), XmlIgnore]
		public IDataSeries Close { get; private set; }
		[Browsable(false), XmlIgnore]
		public IDataSeries Volume { get; private set; }
		[Browsable(false), XmlIgnore]
		public TimeSeries Time { get; private set; }
		[Browsable(false), XmlIgnore]
		public DataSeries[] Values { get { return _values.ToArray(); } }
		[Browsable(false), XmlIgnore]
		public List<IndicatorBase> Indicators { get; private set; }
		[Browsable(false), XmlIgnore]
		public Instrument Instrument { get { return Bars == null ? null : Bars.Instrument; } }
		[Browsable(false), XmlIgnore]
		public double TickSize { get { return Instrument.MasterInstrument.TickSize; } }
		[Browsable(false), XmlIgnore]
		public Period[] AddedPeriods { get { return _addedPeriods.ToArray(); } }
		[Browsable(false), XmlIgnore]
		public bool CalculateOnBarClose { get; set; }
		[Browsable(false), XmlIgnore]
		public bool DisplayInDataBox { get; set; }
		[Browsable(false), XmlIgnore]
		public bool PlotsConfigurable { get; set; }
		[Browsable(false), XmlIgnore]
		public bool PaintPriceMarkers { get; set; }
		[Browsable(false), XmlIgnore]
		public bool PriceTypeSupported { get; set; }
		[Browsable(false), XmlIgnore]
		public bool Overlay { get; set; }
		[Browsable(false), XmlIgnore]
		public bool DrawOnPricePanel { get; set; }
		[Browsable(false), XmlIgnore]
		public bool AutoScale { get; set; }
		[Browsable(false), XmlIgnore]
		public int ZOrder { get; set; }
		[Browsable(false), XmlIgnore]
		public int BarsRequired { get; set; }
		/// <summary>The panel the indicator is in, as the grid shows it: 1 is the price panel, 2 and on the panels under it.</summary>
		[Category("Visual"), System.ComponentModel.DisplayName("Panel")]
		public int PanelUI { get; set; }
		#endregion

		double IDataSeries.this[int barsAgo] { get { return _values.Count > 0 ? _values[0][barsAgo] : Input[barsAgo]; } }
		int IDataSeries.Count { get { return CurrentBar + 1; } }

		#region Life cycle, as the host calls it
		public void SetUp()
		{
			Initialize();
		}

		public void StartUp(Bars[] addedBars)
		{
			_barsArray.Clear();
			_barsArray.Add(Bars);
			_barsArray.AddRange(addedBars);
			OnStartUp();
		}

		public void BarUpdate(int currentBar, bool historical)
		{
			CurrentBar = currentBar;
			Historical = historical;
			OnBarUpdate();
		}

		public void MarketData(MarketDataEventArgs e)
		{
			if (e.MarketDataType == MarketDataType.Ask)
				_askVolume = e.Volume;
			else if (e.MarketDataType == MarketDataType.Bid)
				_bidVolume = e.Volume;
			OnMarketData(e);
		}

		public void MarketDepth(MarketDepthEventArgs e)
		{
			OnMarketDepth(e);
		}

		public void Terminate()
		{
			OnTermination();
		}
		#endregion

		protected virtual void Initialize() { }
		protected virtual void OnStartUp() { }
		protected virtual void OnBarUpdate() { }
		protected virtual void OnMarketData(MarketDataEventArgs e) { }
		protected virtual void OnMarketDepth(MarketDepthEventArgs e) { }
		protected virtual void OnTermination() { }
		public virtual void Plot(Graphics graphics, Rectangle bounds, double min, double max) { }

		public long GetCurrentAskVolume()
		{
			return _askVolume;
		}

		public long GetCurrentBidVolume()
		{
			return _bidVolume;
		}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		public bool EqualsInput(IDataSeries input)
		{
			return ReferenceEquals(Input, input);
		}

		protected void Add(Plot plot)
		{
			_values.Add(new DataSeries(this));
		}

		/// <summary>Asks for one more bars series of the instrument; it comes in BarsArray after the primary bars.</summary>
		protected void Add(PeriodType periodType, int value)
		{
			_addedPeriods.Add(new Period(periodType, value));
		}

		public void Print(object value)
		{
			Console.WriteLine(value);
		}

		public void Log(string message, LogLevel logLevel)
		{
			LogEventArgs.ProcessEventArgs(new LogEventArgs(message, logLevel));
		}

		/// <summary>NinjaTrader brings the indicator's values up to date; here they always are.</summary>
		public void Update() { }

		protected void DrawTextFixed(string tag, string text, TextPosition textPosition)
		{
			if (ChartControl != null)
				ChartControl.SetFixedText(tag, text, textPosition);
		}

		/// <summary>NinjaTrader plays the file in real time; this machine has no sound device, so it says what it would play.</summary>
		public bool PlaySound(string fileName)
		{
			if (Historical)
				return false;
			Console.WriteLine("PlaySound: " + fileName);
			return true;
		}
	}
}

namespace NinjaTrader.Strategy
{
	public abstract class StrategyBase
	{
		public IDataSeries Input { get; set; }
	}
}

namespace NinjaTrader.MarketAnalyzer
{
	public abstract class ColumnBase
	{
		public IDataSeries Input { get; set; }
	}
}
