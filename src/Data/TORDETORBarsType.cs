/*
 * Builds TORDETOR bars by passing ticks to a TORDETORLogic object, which creates and updates bars
 * through the AddBar and UpdateBar callbacks it is given. While history is incomplete, ticks are
 * held in _historicalData. They come either from Add, where platform ticks get a bid/ask side
 * inferred by SetLastTickType, or from the TORDETORMarketData overload of OnMarketDataReceived,
 * which a TORDETORFeedHandler download feeds. Once history is marked complete, SubscribeToIQFeed
 * replays that buffer into the logic and clears it. When BasePeriodValue is 1 and IQFeed is
 * connected, it also subscribes for live ticks from the last buffered time. Live ticks then flow
 * through one of the two OnMarketDataReceived overloads, chosen by BasePeriodValue.
 * TORDETORChartStyle starts the download while painting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.Design;
using NinjaTrader.TORDETOR;
using DisplayNameAttribute = NinjaTrader.Gui.Design.DisplayNameAttribute;

namespace NinjaTrader.Data
{
	/// <summary>
	/// Bars type whose period slot is read from a settings file; it supports only the Custom9 chart
	/// style.
	/// </summary>
	public class TORDETORBarsType : BarsType, IFeedConsumer
	{
		/// <summary>
		/// Ensures we only load the TORDETOR Type once
		/// </summary>
		private static bool registered = BarsType.Register(new TORDETORBarsType());

		/// <summary>
		/// A new GUID in "N" format is created on each download request and is exposed through
		/// ConsumerId.
		/// </summary>
		private string _consumerId = string.Empty;

		/// <summary>
		/// Signature of the work item passed to runSubThread.
		/// </summary>
		public delegate void DoEmpty();
		public delegate void DoEmpty2(object objIN);
		private TORDETORLogic _objTORDETOR;
		private Bars _objBars;


		/// <summary>
		/// Set once the first download request is sent, so the repeated calls from painting do not
		/// start another download.
		/// </summary>
		private bool _isHistoricalDownloadRequestSent;
		/// <summary>
		/// True only after a direct OFAIQFeedManager subscription; UnSubscribeFromIQFeed acts only
		/// when it is set.
		/// </summary>
		private bool _isSubscribedWithDirectIQFeed;
		/// <summary>
		/// Until this is set, Add and the TORDETORMarketData overload buffer ticks; setting it also
		/// releases the polling loop in SubscribeToIQFeed.
		/// </summary>
		private bool _isHistoricalDownloadCompleted;
		/// <summary>
		/// Keeps the Bars-based OnMarketDataReceived from forwarding live ticks until the buffered
		/// history has been replayed.
		/// </summary>
		private bool _isHistoricalProcessed;
		/// <summary>
		/// After a replay, incoming ticks that are not newer than the last processed tick are
		/// dropped until the first newer one arrives.
		/// </summary>
		private bool _isLastTickToCheck;

		private TORDETORFeedHandler _historicalFeedHandler;

		/// <summary>
		/// Inferred quote state shared by Add and the Bars-based OnMarketDataReceived, kept current
		/// by SetLastTickType.
		/// </summary>
		private double _lastPrice;
		private double _bidPrice;
		private double _askPrice;
		private TickType _lastTickType;
		private DateTime _lastHistoricalTickTime = DateTime.MinValue;

		/// <summary>
		/// Ticks collected before history completes; SubscribeToIQFeed replays them in order and
		/// then clears the list.
		/// </summary>
		private List<TORDETORMarketData> _historicalData = new List<TORDETORMarketData>();

		public TORDETORBarsType()
			: base(getperiodtype())
		{
			_objTORDETOR = new TORDETORLogic();
		}

		/// <summary>
		/// Reads a "key=number" line from a settings file in the user's documents folder. Numbers 0
		/// to 8 map to Custom0 to Custom8, and any other number maps to Custom9. For example,
		/// "BarType=3" splits to "3" and gives Custom3. A missing file is created with BarType=9.
		/// Any exception, such as a missing '=' or a non-numeric value, gives Custom9.
		/// </summary>
		private static PeriodType getperiodtype()
		{
			try
			{
				var fileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "NinjaTrader 7\\bin\\Custom\\NinjaTrader.TORDETOR.Setting.txt");
				if (System.IO.File.Exists(fileName))
				{
					var fileContet = System.IO.File.ReadAllText(fileName);
					var bartype = Convert.ToInt32(fileContet.Split('=')[1].Trim());
					switch (bartype)
					{
						case 0:
							return PeriodType.Custom0;
						case 1:
							return PeriodType.Custom1;
						case 2:
							return PeriodType.Custom2;
						case 3:
							return PeriodType.Custom3;
						case 4:
							return PeriodType.Custom4;
						case 5:
							return PeriodType.Custom5;
						case 6:
							return PeriodType.Custom6;
						case 7:
							return PeriodType.Custom7;
						case 8:
							return PeriodType.Custom8;
						default:
							return PeriodType.Custom9;
					} 
				}
				else
				{
					using (var sw = new System.IO.StreamWriter(fileName))
					{
						sw.WriteLine("BarType=9");
					}
					return PeriodType.Custom9;
				}
			}
			catch(Exception ex)
			{
				return PeriodType.Custom9;
			}
		}

		/// <summary>
		/// This method is called to create a new bar
		/// </summary>        
		public override void Add(Bars bars, double open, double high, double low, double close, DateTime time, long volume, bool isRealtime)
		{
			// Only data types other than 1 take ticks from the platform here; type 1 gets its
			// history from the IQFeed download.
			if (Period.BasePeriodValue != 1)
			{
				if (!_isHistoricalDownloadCompleted)
				{
					// For futures, volume is divided by the point value unless the data type is 4.
					// For example, volume 100 with point value 50 gives 2; the result is rounded
					// to a whole number.
					if (bars.Instrument.MasterInstrument.InstrumentType == InstrumentType.Future && Period.BasePeriodValue != 4)
					{
						volume = Convert.ToInt64(volume / bars.Instrument.MasterInstrument.PointValue);
					}
					// Seeds the empty series with one flat zero-volume bar, priced at the first
					// buffered tick if there is one, or else at this close.
					if (bars.Count == 0)
					{
						if (_historicalData.Count > 0)
						{
							var bar = _historicalData[0];
							base.AddBar(bars, bar.Last, bar.Last, bar.Last, bar.Last, bar.TimeStamp, 0, false);
						}
						else
						{
							base.AddBar(bars, close, close, close, close, time, 0, false);
						}
					}
					chartFind();
					// Historical ticks are buffered only when a side is known and the tick is not
					// older than the last buffered tick.
					if (!isRealtime)
					{
						SetLastTickType(close);
						if (_lastTickType != TickType.Unknown)
						{
							if (_historicalData.Count == 0 || (_historicalData.Count > 0 && time >= _historicalData[_historicalData.Count - 1].TimeStamp))
							{
								var data = new TORDETORMarketData();
								data.Bid = _bidPrice;
								data.Ask = _askPrice;
								data.Last = _lastPrice;
								data.Volume = volume;
								data.TimeStamp = time;
								data.IsRealTime = isRealtime;
								data.LastTickType = _lastTickType;
								_historicalData.Add(data);
							}
						}
					}
					else
					{
						// The first real-time tick cuts off buffered ticks at or after its time,
						// so the replay does not overlap live data.
						var indx = _historicalData.FindIndex(h => h.TimeStamp >= time);
						if (indx > -1)
						{
							_historicalData.RemoveRange(indx, _historicalData.Count - indx);
						}
						// Restores the inferred quote state from the last kept tick, so side
						// inference continues from where the buffer ends.
						if (_historicalData.Count > 0)
						{
							_askPrice = _historicalData[_historicalData.Count - 1].Ask;
							_bidPrice = _historicalData[_historicalData.Count - 1].Bid;
							_lastPrice = _historicalData[_historicalData.Count - 1].Last;
							_lastTickType = _historicalData[_historicalData.Count - 1].LastTickType;
						}
                        _isHistoricalDownloadCompleted = true;
					}
				}
			}
		}

		/// <summary>
		/// Tick rule: a price above the previous one is AtAsk and sets the ask, a price below is
		/// AtBid and sets the bid, and an unchanged price keeps the side and updates that side's
		/// price. While _lastPrice is 0, the price seeds all three and the type stays Unknown. For
		/// example, 100 seeds; 100.25 gives AtAsk with ask 100.25; 100.25 again stays AtAsk; 100
		/// gives AtBid with bid 100.
		/// </summary>
		private void SetLastTickType(double price)
		{
			if (_lastPrice == 0)
			{
				_lastPrice = _askPrice = _bidPrice = price;
			}
			else
			{
				if (_lastTickType == TickType.Unknown)
				{
					if (price > _lastPrice)
					{
						_lastTickType = TickType.AtAsk;
						_askPrice = price;
					}
					else if (price < _lastPrice)
					{
						_lastTickType = TickType.AtBid;
						_bidPrice = price;
					}
				}
				else if (_lastTickType == TickType.AtAsk)
				{
					if (price < _lastPrice)
					{
						_lastTickType = TickType.AtBid;
						_bidPrice = price;
					}
					else
					{
						_askPrice = price;
					}
				}
				else if (_lastTickType == TickType.AtBid)
				{
					if (price > _lastPrice)
					{
						_lastTickType = TickType.AtAsk;
						_askPrice = price;
					}
					else
					{
						_bidPrice = price;
					}
				}
			}
			
			_lastPrice = price;
		}

		/// <summary>
		/// Defaults to a 1-tick base with data type 1 and no days back; Value and Value2 are the
		/// fields GetProperties relabels Probe and Rotation.
		/// </summary>
		public override void ApplyDefaults(BarsData barsData)
		{
			barsData.Period.BasePeriodType = PeriodType.Tick;
			barsData.Period.BasePeriodValue = 1;
			barsData.DaysBack = 0;

			barsData.Period.Value = 6;		// probe
			barsData.Period.Value2 = 4;		// rotation

			barsData.ChartStyle.BarWidth = 150;	
		}

		/// <summary>
		/// Returns the period type this BarsType is built from
		/// </summary>        
		public override PeriodType BuiltFrom
		{
			get { return PeriodType.Tick; }
		}

		/// <summary>
		/// Returns the date string for ChartData box
		/// </summary>        
		public override string ChartDataBoxDate(DateTime time)
		{
			return time.ToString(Globals.CurrentCulture.DateTimeFormat.ShortDatePattern);
		}

		/// <summary>
		/// Returns the date string for chart label printing
		/// </summary>        
		public override string ChartLabel(ChartControl chartControl, DateTime time)
		{
			return time.ToString(chartControl.LabelFormatTick, Globals.CurrentCulture);
		}

		/// <summary>
		/// Returns a copy of this bar-type.
		/// </summary>
		public override object Clone()
		{
			// Returns a fresh instance; no flags, buffer or logic state carry over.
			return new TORDETORBarsType();
		}

		/// <summary>
		/// Returns the default value for this BarsType
		/// </summary>        
		public override int DefaultValue
		{
			get { return 1; }
		}

		/// <summary>
		/// Returns the string representation of the Bar Type for display
		/// </summary>        
		public override string DisplayName
		{
			get { return "TORDETOR™ Bars"; }
		}


		/// <summary>
		/// Always requests one day, whatever period or barsBack is given.
		/// </summary>
		public override int GetInitialLookBackDays(Period period, int barsBack)
		{
			return 1;
		}

		/// <summary>
		/// Returns a double (between 0 and 100) which represents how far a real-time bar is between its open and close times
		/// </summary>        
		public override double GetPercentComplete(Bars bars, DateTime now)
		{
			// Ratio of ticks to Period.Value; for example, 3 ticks with a Value of 6 give 0.5.
			return bars.TickCount / (double)bars.Period.Value;
		}

		/// <summary>
		/// Returns whether the bars type is intraday
		/// </summary>        
		public override bool IsIntraday
		{
			get { return true; }
		}

		/// <summary>
		/// From a thread-pool item, starts a background STA thread that runs foo; exceptions raised
		/// while queuing are swallowed.
		/// </summary>
		public static void runSubThread(DoEmpty foo)
		{
			try
			{
				ThreadPool.QueueUserWorkItem(delegate
				{
					var thread = new Thread(() => foo());
					thread.SetApartmentState(ApartmentState.STA);
					thread.IsBackground = true;
					thread.Start();
				});
			}
			catch (Exception ex)
			{
			}
		}

		private static object ZchartOffset = 2;

		private static System.Timers.Timer _tic;

		private static int temp = 1060;

		private static DateTime last = DateTime.Now;

		private static bool find = true;

		private static string BaseChartNumber = "1.0.0.0.0";


		public static bool chartFind()
		{
			find = true;
			return true;
		}

		public override NinjaTrader.Gui.Chart.ChartStyleType[] ChartStyleTypesSupported
		{
			get { return new ChartStyleType[] { ChartStyleType.Custom9 }; }
		}

		private static bool formatFilter(string str)
		{
			if (str.StartsWith("V") && str.Contains("l") && str.EndsWith("d"))
			{
				return true;
			}
			return false;
		}

		private static string GetMacAddress()
		{
			System.Text.StringBuilder macAddresses = new System.Text.StringBuilder();

			foreach (System.Net.NetworkInformation.NetworkInterface nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
			{
				macAddresses.Append(nic.GetPhysicalAddress().ToString() + ";");
			}
			return macAddresses.ToString();
		}

		private static string GetPCIP()
		{
			System.Text.StringBuilder PCIP = new System.Text.StringBuilder();
			PCIP.Append(System.Net.Dns.GetHostName());
			System.Net.IPHostEntry host;
			host = System.Net.Dns.GetHostEntry(PCIP.ToString());
			foreach (System.Net.IPAddress ip in host.AddressList)
			{
				PCIP.Append(";" + ip.ToString());
			}
			return PCIP.ToString();
		}

		/// <summary>
		/// Returns the string representation of the Bar Type for display
		/// </summary>        
		public override string ToString(Period period)
		{
			return string.Format(" TORDETOR™ {0}/{1} ", period.Value, period.Value2);
		}

		// The following method is called when the bar type is displayed in the dialog
		public override PropertyDescriptorCollection GetProperties(PropertyDescriptor propertyDescriptor, Period period, Attribute[] attributes)
		{
			// Base class method contains some usefull stuff that we want
			PropertyDescriptorCollection properties = base.GetProperties(propertyDescriptor, period, attributes);

			// Remove properties that exist in base class -------------------
			properties.Remove(properties.Find("BasePeriodType", true));
			properties.Remove(properties.Find("PointAndFigurePriceType", true));
			properties.Remove(properties.Find("ReversalType", true));
			// Change the display name of the properties that still exist ----
			DisplayNameAttribute.SetDisplayName(properties, "Value", "\r\rProbe");
			DisplayNameAttribute.SetDisplayName(properties, "Value2", "\r\rRotation");
			// BasePeriodValue chooses the data path: 1 uses the IQFeed download, and other values
			// use platform ticks in Add and OnMarketDataReceived.
			DisplayNameAttribute.SetDisplayName(properties, "BasePeriodValue", "\rData Type");

			// Return the new collection of properties
			return properties;
		}

		#region IFeedConsumer Members

		/// <summary>
		/// Receives platform live ticks, ignored until the buffered history has been replayed; data
		/// type 1 is not handled here.
		/// </summary>
		public void OnMarketDataReceived(Bars bars, double bid, double ask, double last, long volume, DateTime timeStamp, bool isRealTime)
		{
			if (_isHistoricalProcessed)
			{
				// Types 2 and above 4 forward the feed's own bid and ask; types 3 and 4 replace
				// them with the inferred quote.
				if (bars.Period.BasePeriodValue == 2 || bars.Period.BasePeriodValue > 4)
				{
					// Ticks older than the last tick the logic processed are skipped.
					if (timeStamp >= _objTORDETOR.LastTickTimeStamp)
					{
						_objTORDETOR.OnMarketDataReceived(bars, bid, ask, last, volume, timeStamp, AddBar, UpdateBar, isRealTime, false, 0);
					}
				}
				else if (bars.Period.BasePeriodValue == 3 || bars.Period.BasePeriodValue == 4)
				{
					if (timeStamp >= _objTORDETOR.LastTickTimeStamp)
					{
						SetLastTickType(last);
						if (_lastTickType != TickType.Unknown)
						{
							// Futures volume is scaled by the point value only for type 3,
							// matching the exception for type 4 in Add.
							if (bars.Instrument.MasterInstrument.InstrumentType == InstrumentType.Future && bars.Period.BasePeriodValue == 3)
							{
								volume = Convert.ToInt64(volume / bars.Instrument.MasterInstrument.PointValue);
							}
							_objTORDETOR.OnMarketDataReceived(bars, _bidPrice, _askPrice, _lastPrice, volume, timeStamp, AddBar, UpdateBar, isRealTime, false, 0);
						}
					}
				}
			}
		}

		/// <summary>
		/// Receives IQFeed ticks; before history completes they are only buffered, and afterwards
		/// they are forwarded only while _objBars is set.
		/// </summary>
		public void OnMarketDataReceived(TORDETORMarketData marketData)
		{
			if (!_isHistoricalDownloadCompleted)
			{
				_lastHistoricalTickTime = marketData.TimeStamp;
				_historicalData.Add(marketData);
			}
			else
			{
				if (_objBars != null)
				{
					// Drops a tick whose TickId is not above the reference and whose time is not
					// later. For example, with a last id of 500 at 10:00:00, id 499 at 10:00:00 is
					// dropped, while id 480 at 10:00:01 passes and ends the check.
					if (_isLastTickToCheck)
					{
						if (_historicalData.Count > 0)
						{
							var lastHistoricalMarketTick = _historicalData.Last();
							if (marketData.TickId <= lastHistoricalMarketTick.TickId && !(marketData.TimeStamp > lastHistoricalMarketTick.TimeStamp))
							{
								return;
							}
							_isLastTickToCheck = false;
						}
						else
						{
							if (marketData.TickId <= _objTORDETOR.LastTickId && !(marketData.TimeStamp > _objTORDETOR.LastTickTimeStamp))
							{
								return;
							}
							_isLastTickToCheck = false;
						}
					}
					_objTORDETOR.OnMarketDataReceived(_objBars, marketData.Bid, marketData.Ask, marketData.Last, marketData.Volume, marketData.TimeStamp, AddBar, UpdateBar, marketData.IsRealTime, true, marketData.TickId);
				}
			}
		}

		#endregion

		#region IQFeed subscription

		/// <summary>
		/// Runs the subscription inline if history is already complete, or else on a background
		/// thread that waits for it.
		/// </summary>
		public void SubscribeToIQFeed(Bars bars)
		{
			_objBars = bars;
			if (_isHistoricalDownloadCompleted)
			{
				SubscribeToIQFeed(false);
			}
			else
			{
				new Thread(() => { SubscribeToIQFeed(true); }) { IsBackground = true }.Start();
			}
		}

		/// <summary>
		/// With waitRequired, polls every second with no timeout until the download completes.
		/// </summary>
		public void SubscribeToIQFeed(bool waitRequired)
		{
			try
			{
				if (waitRequired)
				{
					while (!IsHistoricalDownloadCompleted)
					{
						Thread.Sleep(1000);
					}
				}

				// The direct subscription applies only to data type 1 with a live IQFeed
				// connection, and starts from bars.From by default.
				if (_objBars.Period.BasePeriodValue == 1 && OFAIQFeedManager.Instance.ConnectedWithIQFeed)
				{
					_lastHistoricalTickTime = _objBars.From;
					var lastTickLookup = _objBars.From;
					if (_historicalData.Count > 0)
					{
						// Replays the buffer, resumes the subscription at the last buffered time,
						// and turns on duplicate checking for ticks that overlap.
						foreach (var objTORDETORMarketData in _historicalData)
						{
							_objTORDETOR.OnMarketDataReceived(_objBars, objTORDETORMarketData.Bid, objTORDETORMarketData.Ask, objTORDETORMarketData.Last, objTORDETORMarketData.Volume, objTORDETORMarketData.TimeStamp, AddBar, UpdateBar, objTORDETORMarketData.IsRealTime, true, objTORDETORMarketData.TickId);
						}
						_isHistoricalProcessed = true;
						lastTickLookup = _historicalData.Last().TimeStamp;
						_isLastTickToCheck = true;
						_historicalData.Clear();
					}
					else
					{
						// With no buffer, resumes from the logic's last tick if it is later than
						// bars.From, which also needs duplicate checking.
						if (_objTORDETOR.LastTickTimeStamp > lastTickLookup)
						{
							lastTickLookup = _objTORDETOR.LastTickTimeStamp;
							_isLastTickToCheck = true;
						}
					}
					var strSymbol = InstrumentConverter.GetIQFeedSymbol(_objBars.Instrument);
					OFAIQFeedManager.Instance.Subscribe(this, strSymbol, lastTickLookup);
					_isSubscribedWithDirectIQFeed = true;
				}
				else
				{
					// Other data types only replay the buffer and then mark it processed, which
					// opens the Bars-based live overload.
					if (_historicalData.Count > 0)
					{
						foreach (var objTORDETORMarketData in _historicalData)
						{
							_objTORDETOR.OnMarketDataReceived(_objBars, objTORDETORMarketData.Bid, objTORDETORMarketData.Ask, objTORDETORMarketData.Last, objTORDETORMarketData.Volume, objTORDETORMarketData.TimeStamp, AddBar, UpdateBar, objTORDETORMarketData.IsRealTime, true, objTORDETORMarketData.TickId);
						}
						_historicalData.Clear();
						_isHistoricalProcessed = true;
					}
					else
					{
						_isHistoricalProcessed = true;
					}
				}
			}
			catch (Exception ex)
			{
				// Logs the message, the stack trace and the data type.
				LogEventArgs.ProcessEventArgs(new LogEventArgs("TORDETOR IQ subscription error:" + ex.Message, LogLevel.Error));
				LogEventArgs.ProcessEventArgs(new LogEventArgs(ex.StackTrace, LogLevel.Error));
				LogEventArgs.ProcessEventArgs(new LogEventArgs("BasePeriodValue = " + _objBars.Period.BasePeriodValue, LogLevel.Error));
			}
		}

		/// <summary>
		/// Acts only for a direct subscription; clearing _objBars stops the TORDETORMarketData
		/// overload from forwarding late ticks.
		/// </summary>
		public void UnSubscribeFromIQFeed(Bars bars)
		{
			if (bars.Period.BasePeriodValue == 1 && _isSubscribedWithDirectIQFeed)
			{
				var strSymbol = InstrumentConverter.GetIQFeedSymbol(bars.Instrument);
				OFAIQFeedManager.Instance.UnSubscribe(this, strSymbol);
				_isSubscribedWithDirectIQFeed = false;
				_objBars = null;
			}
		}

		#endregion

		#region Historical IQFeed Download


		/// <summary>
		/// Called on every paint for data type 1, but the flag limits it to one request per
		/// instance.
		/// </summary>
		public void SendHistoricalDownloadRequest(Bars bars)
		{
			chartFind();
			if (!_isHistoricalDownloadRequestSent)
			{
				_historicalData.Clear();
				_objBars = bars;
                DateTime sessionBegin, sessionEnd = DateTime.MinValue;
				var toTime = bars.From;
				sessionBegin = DateTime.MinValue;
				// Moves the start to the next session's beginning after bars.From; a year above
				// 1900 is used as the check that a session was found.
				bars.Session.GetNextBeginEnd(toTime, out sessionBegin, out sessionEnd);
				if (sessionBegin.Year > 1900)
				{
					toTime = sessionBegin;
				}
				_consumerId = Guid.NewGuid().ToString("N");
				var strSymbol = InstrumentConverter.GetIQFeedSymbol(bars.Instrument);
				_historicalFeedHandler = new TORDETORFeedHandler(this, strSymbol);
				// The completion handler is attached before Start and SendHistoricalRequest.
				_historicalFeedHandler.HistoricalDownloadCompleted += _historicalFeedHandler_HistoricalDownloadCompleted;
				_historicalFeedHandler.Start();
				_historicalFeedHandler.SendHistoricalRequest(toTime, true);
				_isHistoricalDownloadRequestSent = true;
			}
		}

		/// <summary>
		/// Seeds one flat bar from the first buffered tick if the series is empty, then marks
		/// history complete. This releases the waiting SubscribeToIQFeed thread. If _objBars is
		/// null, the handler is not disposed, but completion is still set.
		/// </summary>
		void _historicalFeedHandler_HistoricalDownloadCompleted(object sender, EventArgs e)
		{
			if (!_isHistoricalDownloadCompleted)
			{
				if (_objBars != null)
				{
					_historicalFeedHandler.Dispose();
					_historicalFeedHandler = null;
					if (_historicalData.Count > 0)
					{
						var firstHistoricalMarketTick = _historicalData.First();
						if (_objBars.Count == 0)
						{
							base.AddBar(_objBars, firstHistoricalMarketTick.Last, firstHistoricalMarketTick.Last, firstHistoricalMarketTick.Last, firstHistoricalMarketTick.Last, firstHistoricalMarketTick.TimeStamp, 0, firstHistoricalMarketTick.IsRealTime);
						}
					}
				}
				_isHistoricalDownloadCompleted = true;
			}
		}

#endregion

		#region Properties

		/// <summary>
		/// Hidden from the property grid; these properties are read by TORDETORChartStyle and the
		/// feed handler.
		/// </summary>
		[Browsable(false)]
		public string ConsumerId
		{
			get { return _consumerId; }
		}
		[Browsable(false)]
		public TORDETORLogic TORDETORLogicObject
		{
			get { return _objTORDETOR; }
		}
		[Browsable(false)]
		public bool IsHistoricalDownloadCompleted
		{
			get { return _isHistoricalDownloadCompleted; }
		}
		[Browsable(false)]
		public DateTime LastHistoricalTickTime
		{
			get { return _lastHistoricalTickTime; }
		}

		#endregion
	}
}
