// Stand-in for NinjaTrader 7 (NinjaTrader.Core.dll), the host program that loads TORDETOR: the NinjaTrader.Data
// types that the add-on names (bars, bars types, periods, sessions, market data, data series), doing what
// NinjaTrader does with them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NinjaTrader.Cbi;
using NinjaTrader.Gui.Chart;

namespace NinjaTrader.Data
{
	/// <summary>
	/// Stands in for the NinjaTrader.Data types. Bars keeps each bar in parallel lists guarded by
	/// one lock, and bars types fill them through AddBar and UpdateBar. Each added or updated bar
	/// raises BarUpdated. BarsType keeps one registered instance per period type, replacing any
	/// earlier one, and GetNewBarsType hands out clones of it. Session is one fixed daily window.
	/// </summary>
	public enum PeriodType
	{
		Tick, Minute, Custom0, Custom1, Custom2, Custom3, Custom4, Custom5, Custom6, Custom7, Custom8, Custom9
	}

	public enum MergePolicy { DoNotMerge, BackAdjusted }

	public enum PointAndFigurePriceType { }

	public enum ReversalType { }

	/// <summary>
	/// Only the three kinds of data the example replays are here; NinjaTrader's MarketDataType has
	/// more, such as DailyHigh and DailyVolume.
	/// </summary>
	public enum MarketDataType { Ask, Bid, Last }

	public enum Operation { Insert, Update, Remove }

	/// <summary>A chart's data series settings; the property grid of NinjaTrader's Data Series dialog.</summary>
	public class Period
	{
		public Period(PeriodType id, int value)
		{
			Id = id;
			Value = value;
			BasePeriodType = PeriodType.Tick;
			BasePeriodValue = 1;
		}

		public PeriodType Id { get; set; }
		public int Value { get; set; }
		public int Value2 { get; set; }
		public PeriodType BasePeriodType { get; set; }
		public int BasePeriodValue { get; set; }
		public PointAndFigurePriceType PointAndFigurePriceType { get; set; }
		public ReversalType ReversalType { get; set; }
	}

	/// <summary>A trading session that repeats every day from Begin to End (End before Begin: over midnight).</summary>
	public class Session
	{
		public Session(TimeSpan begin, TimeSpan end)
		{
			Begin = begin;
			End = end;
		}

		public TimeSpan Begin { get; private set; }
		public TimeSpan End { get; private set; }

		/// <summary>The session that holds the time, else the next one.</summary>
		public void GetNextBeginEnd(DateTime time, out DateTime sessionBegin, out DateTime sessionEnd)
		{
			// Every calendar day, weekends included, gets the same Begin to End window with no
			// holidays, whereas NinjaTrader takes its sessions from session templates.
			sessionBegin = time.Date.AddDays(-1).Add(Begin);
			sessionEnd = sessionBegin.Date.Add(End);
			if (sessionEnd <= sessionBegin)
				sessionEnd = sessionEnd.AddDays(1);
			while (sessionEnd < time)
			{
				sessionBegin = sessionBegin.AddDays(1);
				sessionEnd = sessionEnd.AddDays(1);
			}
		}
	}

	public class BarsData
	{
		public BarsData(Period period, ChartStyle chartStyle)
		{
			Period = period;
			ChartStyle = chartStyle;
		}

		public Period Period { get; private set; }
		public ChartStyle ChartStyle { get; set; }
		public int DaysBack { get; set; }
		public int ZOrder { get; set; }
	}

	public class BarUpdateEventArgs : EventArgs
	{
		public BarUpdateEventArgs(bool isNewBar, bool isRealtime)
		{
			IsNewBar = isNewBar;
			IsRealtime = isRealtime;
		}

		public bool IsNewBar { get; private set; }
		public bool IsRealtime { get; private set; }
	}

	/// <summary>A series of bars that a bars type builds from ticks.</summary>
	public class Bars
	{
		private readonly List<double> _open = new List<double>(), _high = new List<double>(), _low = new List<double>(), _close = new List<double>();
		private readonly List<long> _volume = new List<long>();
		private readonly List<DateTime> _time = new List<DateTime>();
		private readonly object _sync = new object();

		public Bars(Instrument instrument, Period period, Session session, BarsType barsType, ChartStyle chartStyle, DateTime from, DateTime to)
		{
			Instrument = instrument;
			Session = session;
			BarsType = barsType;
			BarsData = new BarsData(period, chartStyle);
			From = from;
			To = to;
			barsType.Period = period;
			CurrentBar = -1;
		}

		/// <summary>Raised after each bar added or updated, for the host to call the indicators' OnBarUpdate.</summary>
		public event EventHandler<BarUpdateEventArgs> BarUpdated;

		public Instrument Instrument { get; private set; }
		public Session Session { get; private set; }
		public BarsType BarsType { get; private set; }
		public BarsData BarsData { get; private set; }
		public Period Period { get { return BarsData.Period; } }
		public DateTime From { get; set; }
		public DateTime To { get; set; }
		public int Count { get { lock (_sync) return _close.Count; } }
		public int CurrentBar { get; set; }
		public int TickCount { get; private set; }
		public double LastPrice { get { lock (_sync) return _close.Count == 0 ? 0 : _close[_close.Count - 1]; } }
		public double PercentComplete { get { return BarsType.GetPercentComplete(this, DateTime.Now); } }

		/// <summary>Whether the bar being processed opens a session.</summary>
		public bool FirstBarOfSession
		{
			get
			{
				if (CurrentBar <= 0)
					return CurrentBar == 0;
				DateTime begin, end;
				Session.GetNextBeginEnd(GetTime(CurrentBar - 1), out begin, out end);
				return GetTime(CurrentBar) > end;
			}
		}

		public double GetOpen(int index) { lock (_sync) return _open[index]; }
		public double GetHigh(int index) { lock (_sync) return _high[index]; }
		public double GetLow(int index) { lock (_sync) return _low[index]; }
		public double GetClose(int index) { lock (_sync) return _close[index]; }
		public long GetVolume(int index) { lock (_sync) return _volume[index]; }
		public DateTime GetTime(int index) { lock (_sync) return _time[index]; }

		/// <summary>The first bar at or after the time; the last bar for a later time.</summary>
		public int GetBar(DateTime time)
		{
			lock (_sync)
			{
				for (int i = 0; i < _time.Count; i++)
					if (_time[i] >= time)
						return i;
				return _time.Count - 1;
			}
		}

		internal void Add(double open, double high, double low, double close, DateTime time, long volume, bool isRealtime)
		{
			lock (_sync)
			{
				_open.Add(open);
				_high.Add(high);
				_low.Add(low);
				_close.Add(close);
				_time.Add(time);
				_volume.Add(volume);
				TickCount = 1;
				CurrentBar = _close.Count - 1;
			}
			OnBarUpdated(true, isRealtime);
		}

		internal void Update(double open, double high, double low, double close, DateTime time, long volume, bool isRealtime)
		{
			lock (_sync)
			{
				int last = _close.Count - 1;
				_open[last] = open;
				_high[last] = high;
				_low[last] = low;
				_close[last] = close;
				_time[last] = time;
				_volume[last] = volume;
				TickCount++;
			}
			OnBarUpdated(false, isRealtime);
		}

		private void OnBarUpdated(bool isNewBar, bool isRealtime)
		{
			EventHandler<BarUpdateEventArgs> handler = BarUpdated;
			if (handler != null)
				handler(this, new BarUpdateEventArgs(isNewBar, isRealtime));
		}
	}

	/// <summary>How bars are built from ticks; NinjaTrader finds the registered types by their period type.</summary>
	public abstract class BarsType : ICloneable
	{
		private static readonly List<BarsType> _registered = new List<BarsType>();

		protected BarsType(PeriodType periodType)
		{
			PeriodType = periodType;
		}

		public PeriodType PeriodType { get; private set; }
		public Period Period { get; set; }

		public static bool Register(BarsType barsType)
		{
			lock (_registered)
			{
				_registered.RemoveAll(b => b.PeriodType == barsType.PeriodType);
				_registered.Add(barsType);
			}
			return true;
		}

		public static BarsType[] Registered
		{
			get { lock (_registered) return _registered.ToArray(); }
		}

		/// <summary>A new instance of the bars type registered for the period type.</summary>
		public static BarsType GetNewBarsType(PeriodType periodType)
		{
			lock (_registered)
			{
				BarsType barsType = _registered.FirstOrDefault(b => b.PeriodType == periodType);
				return barsType == null ? null : (BarsType)barsType.Clone();
			}
		}

		public abstract void Add(Bars bars, double open, double high, double low, double close, DateTime time, long volume, bool isRealtime);

		protected void AddBar(Bars bars, double open, double high, double low, double close, DateTime time, long volume, bool isRealtime)
		{
			bars.Add(open, high, low, close, time, volume, isRealtime);
		}

		protected void UpdateBar(Bars bars, double open, double high, double low, double close, DateTime time, long volume, bool isRealtime)
		{
			bars.Update(open, high, low, close, time, volume, isRealtime);
		}

		/// <summary>Merges a tick into the last bar: its high, low, close, time, and the volume added.</summary>
		protected void UpdateLastBar(Bars bars, double high, double low, double close, DateTime time, long volume, bool isRealtime)
		{
			int last = bars.Count - 1;
			UpdateBar(bars, bars.GetOpen(last), Math.Max(high, bars.GetHigh(last)), Math.Min(low, bars.GetLow(last)), close, time, bars.GetVolume(last) + volume, isRealtime);
		}

		public virtual void ApplyDefaults(BarsData barsData) { }
		public virtual PeriodType BuiltFrom { get { return PeriodType.Tick; } }
		public virtual string ChartDataBoxDate(DateTime time) { return time.ToString("d", Globals.CurrentCulture); }
		public virtual string ChartLabel(ChartControl chartControl, DateTime time) { return time.ToString(chartControl.LabelFormatTick, Globals.CurrentCulture); }
		public abstract object Clone();
		public virtual int DefaultValue { get { return 1; } }
		public abstract string DisplayName { get; }
		public virtual int GetInitialLookBackDays(Period period, int barsBack) { return 1; }
		public virtual double GetPercentComplete(Bars bars, DateTime now) { return 0; }
		public virtual bool IsIntraday { get { return true; } }
		public virtual ChartStyleType[] ChartStyleTypesSupported { get { return (ChartStyleType[])Enum.GetValues(typeof(ChartStyleType)); } }
		public virtual string ToString(Period period) { return period.Value + " " + DisplayName; }

		/// <summary>The period's properties for the Data Series dialog; a collection the bars type may change.</summary>
		public virtual PropertyDescriptorCollection GetProperties(PropertyDescriptor propertyDescriptor, Period period, Attribute[] attributes)
		{
			return new PropertyDescriptorCollection(TypeDescriptor.GetProperties(period, attributes).Cast<PropertyDescriptor>().ToArray());
		}
	}

	/// <summary>NinjaTrader's own Tick bars: a bar every Period.Value ticks.</summary>
	public class TickBarsType : BarsType
	{
		private static bool _registered = Register(new TickBarsType());

		public TickBarsType() : base(PeriodType.Tick) { }

		public override void Add(Bars bars, double open, double high, double low, double close, DateTime time, long volume, bool isRealtime)
		{
			if (bars.Count == 0 || bars.TickCount >= bars.Period.Value)
				AddBar(bars, open, high, low, close, time, volume, isRealtime);
			else
				UpdateLastBar(bars, high, low, close, time, volume, isRealtime);
		}

		public override object Clone() { return new TickBarsType(); }
		public override string DisplayName { get { return "Tick"; } }

		/// <summary>The ticks of the bar so far out of the ticks a bar has.</summary>
		public override double GetPercentComplete(Bars bars, DateTime now) { return bars.TickCount / (double)bars.Period.Value; }
	}

	/// <summary>NinjaTrader's own Minute bars: a bar every Period.Value minutes, stamped with its end time.</summary>
	public class MinuteBarsType : BarsType
	{
		private static bool _registered = Register(new MinuteBarsType());

		public MinuteBarsType() : base(PeriodType.Minute) { }

		public override void Add(Bars bars, double open, double high, double low, double close, DateTime time, long volume, bool isRealtime)
		{
			long span = TimeSpan.FromMinutes(bars.Period.Value).Ticks;
			DateTime barTime = new DateTime((time.Ticks + span - 1) / span * span);
			if (bars.Count == 0 || barTime > bars.GetTime(bars.Count - 1))
				AddBar(bars, open, high, low, close, barTime, volume, isRealtime);
			else
				UpdateLastBar(bars, high, low, close, barTime, volume, isRealtime);
		}

		public override object Clone() { return new MinuteBarsType(); }
		public override string DisplayName { get { return "Minute"; } }

		/// <summary>The time into the bar out of the bar's length; a bar whose end has passed is complete.</summary>
		public override double GetPercentComplete(Bars bars, DateTime now)
		{
			TimeSpan length = TimeSpan.FromMinutes(bars.Period.Value);
			return Math.Min(1, (now - (bars.GetTime(bars.Count - 1) - length)).Ticks / (double)length.Ticks);
		}
	}

	public class MarketDataEventArgs : EventArgs
	{
		public MarketDataEventArgs(MarketDataType marketDataType, double price, long volume, DateTime time)
		{
			MarketDataType = marketDataType;
			Price = price;
			Volume = volume;
			Time = time;
		}

		public MarketDataType MarketDataType { get; private set; }
		public double Price { get; private set; }
		public long Volume { get; private set; }
		public DateTime Time { get; private set; }
	}

	public class MarketDepthEventArgs : EventArgs
	{
		public MarketDepthEventArgs(MarketDataType marketDataType, Operation operation, int position, double price, long volume, DateTime time)
		{
			MarketDataType = marketDataType;
			Operation = operation;
			Position = position;
			Price = price;
			Volume = volume;
			Time = time;
			MarketMaker = string.Empty;
		}

		public MarketDataType MarketDataType { get; private set; }
		public Operation Operation { get; private set; }
		public int Position { get; private set; }
		public double Price { get; private set; }
		public long Volume { get; private set; }
		public DateTime Time { get; private set; }
		public string MarketMaker { get; private set; }
	}
}
