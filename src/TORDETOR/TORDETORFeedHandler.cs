/*
 * Feeds one symbol's IQFeed ticks to an IFeedConsumer, first from a historical download on the
 * local lookup port and then from live lines the caller passes in, joining the two at the last
 * delivered tick. Start opens the lookup connection, and SendHistoricalRequest asks for ticks from
 * a given time; response text flows through _providerHistorical_DataReceived into
 * OnHistoricalDataReceived. Until the "!ENDMSG!" line arrives, live lines are only queued. At that
 * point the queue is drained, or history is requested again if the first queued tick is newer than
 * the last one delivered. _lastProcessedMarketData is the shared mark that every path compares
 * against and advances.
 */
namespace NinjaTrader.TORDETOR {
	using System;
	using System.Text;
	using System.Windows.Forms;
	using System.Globalization;
	using System.Collections;
	using Microsoft.Win32;
	
	
	public class TORDETORFeedHandler : IDisposable 
	{
		/// <summary>
		/// Set by Dispose and checked at the top of each handler and on every pass of the queue
		/// loop.
		/// </summary>
		private volatile bool _isDisposed;
		
		/// <summary>
		/// True after the lookup socket drops during a download and until it reconnects; while it
		/// is set, OnLiveDataReceived discards live lines.
		/// </summary>
		private bool _historicalFeedDisconnected;
		/// <summary>
		/// Cleared by every SendHistoricalRequest and set only at an ENDMSG that needs no
		/// re-request; it decides whether live lines are queued or forwarded.
		/// </summary>
		private bool _historicalDownloadCompleted;
		private EventHandler HistoricalDownloadCompletedDelegate;
		/// <summary>
		/// Records a live-feed restart that arrived mid-download, so the next ENDMSG issues one
		/// more request instead of completing.
		/// </summary>
		private bool _liveFeedRestarted;
		/// <summary>
		/// Reused when SendHistoricalRequest is handed DateTime.MinValue.
		/// </summary>
		private DateTime _lastHistoricalRequestFromTime = DateTime.MinValue;
		
		/// <summary>
		/// Last tick handed to the consumer from either source; its TickId filters out repeats and
		/// its TimeStamp is where each re-request starts.
		/// </summary>
		private TORDETORMarketData _lastProcessedMarketData = new TORDETORMarketData();
		/// <summary>
		/// Holds live lines, unparsed, while a download runs; each new historical request empties
		/// it because the new history covers those ticks.
		/// </summary>
		private Queue _receivedLiveTicks = Queue.Synchronized(new Queue());
		/// <summary>
		/// FindSystemTimeZoneById throws if the zone is not installed, which makes construction
		/// fail.
		/// </summary>
		private TimeZoneInfo TimeZoneEastern = TimeZoneInfo.FindSystemTimeZoneById("Eastern Standard Time");
		
		private Provider _providerHistorical;

        public TORDETORFeedHandler(IFeedConsumer feedConsumer, string symbol)
		{
			FeedConsumer = feedConsumer;
			Symbol = symbol;
        }

        public IFeedConsumer FeedConsumer{get; private set;}
		public string Symbol {get; private set;}

		public event EventHandler HistoricalDownloadCompleted
		{
			// Synchronized accessors lock on this instance while the delegate is changed.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{       
				HistoricalDownloadCompletedDelegate += value;         
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{         
				HistoricalDownloadCompletedDelegate -= value;         
			}     
		}
		
		/// <summary>
		/// When the lookup socket comes back mid-download, history resumes from the timestamp of
		/// the last delivered tick; once the download has completed, nothing is re-sent.
		/// </summary>
		private void _providerHistorical_SocketReconnected(object sender, EventArgs e)
		{
			if(!_historicalDownloadCompleted)
			{
				_historicalFeedDisconnected = false;
				SendHistoricalRequest(_lastProcessedMarketData.TimeStamp, false);
			}		
		}

		private void SocketDisconnected(object sender, EventArgs e)
		{
			if(!_historicalDownloadCompleted)
			{
				_historicalFeedDisconnected = true;
			}
		}
		
		/// <summary>
		/// Holds the tail of the previous chunk that had no newline yet; it is prepended to the
		/// next chunk so that a message split across reads is rejoined.
		/// </summary>
		string _historicalPartialRawData = "";	
		private void _providerHistorical_DataReceived(byte[] receivedData, int dataLength)
		{
			string iqFeedDatas = ASCIIEncoding.ASCII.GetString(receivedData, 0, dataLength);
			iqFeedDatas = _historicalPartialRawData + iqFeedDatas;
			_historicalPartialRawData = "";

			while(iqFeedDatas.Length > 0)
			{
				int currIndex = iqFeedDatas.IndexOf("\n");
				// The text up to each newline becomes one message, without the newline; whatever
				// follows the last newline waits for the next read.
				if(currIndex > 0)//message is complete
				{
					string message = iqFeedDatas.Substring(0,currIndex);
					OnHistoricalDataReceived(message);
					iqFeedDatas = iqFeedDatas.Substring(message.Length+1);
				}
				else
				{
					_historicalPartialRawData = iqFeedDatas;
					iqFeedDatas = "";
				}
			}
		}
		
		/// <summary>
		/// Reads a live line by field position: 2 bid, 3 ask, 4 last, 5 volume, 6 date as
		/// MM/dd/yyyy, 7 time as HH:mm:ss plus one trailing character that is dropped, and 8 tick
		/// id. Short or malformed lines throw.
		/// </summary>
		private TORDETORMarketData ParseIQFeedData(string iqFeedData, out long tickId)
		{
			string[] tokens = iqFeedData.Split(',');
			tickId = Convert.ToInt64(tokens[8]);
			
			string iqFeedDateTime = tokens[6] + " " + tokens[7].Substring(0, tokens[7].Length - 1);//remove the last character
			DateTime currDateTime = DateTime.ParseExact(iqFeedDateTime, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
			string timeZoneDefinitionId = "Eastern Standard Time";
			DateTime dateTimeLocal = currDateTime;
			// The time is taken as Eastern and converted to machine-local time; if the conversion
			// throws, the unconverted time is kept.
			try
			{
				var timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneDefinitionId);
				var timeUtc = TimeZoneInfo.ConvertTimeToUtc(currDateTime, timeZone);
				dateTimeLocal = timeUtc.ToLocalTime();
			}
			catch{}
			
			TORDETORMarketData newMarketData = new TORDETORMarketData{
				Bid = Convert.ToDouble(tokens[2]),
				Ask = Convert.ToDouble(tokens[3]),
				Last = Convert.ToDouble(tokens[4]),
				Volume = Convert.ToInt64(tokens[5]),
				TimeStamp = dateTimeLocal,
				TickId = tickId,
				IsRealTime = true,
			};
			return newMarketData;
		}
		
		/// <summary>
		/// Builds an HTT request line starting at startTime converted to Eastern time. With
		/// ignoreTimePart false the end field is empty, as in "HTT,SYM,yyyyMMdd
		/// HHmmss,,,,,1,filter,\r\n". With it true the start still carries its time, and the end
		/// field becomes the date five days later.
		/// </summary>
		private string GenerateHistoricalRequest(string symbol, DateTime startTime, string sessionFilter, bool ignoreTimePart)	//Start datetime inclusive
		{
			string startDateTime = string.Empty;
			string endDateTime = string.Empty;
			if(ignoreTimePart)
			{
				DateTime historicalRequestDate = TimeZoneInfo.ConvertTime(startTime, TimeZoneEastern);
				startDateTime = historicalRequestDate.ToString("yyyyMMdd HHmmss");
				
				DateTime endRequestDate = TimeZoneInfo.ConvertTime(startTime.AddDays(5), TimeZoneEastern);
				endDateTime = endRequestDate.ToString("yyyyMMdd");
			}
			else
			{
				startDateTime = TimeZoneInfo.ConvertTime(startTime, TimeZoneEastern).ToString("yyyyMMdd HHmmss");
			}
			
			string sendStr = string.Format("HTT,{0},{1},{2},,,,1,{3},\r\n", symbol, startDateTime, endDateTime, sessionFilter);
			return sendStr;
		}
		
		/// <summary>
		/// Reads IQFeed's port settings from the current user's registry and uses the listed
		/// fallback when a value is absent. It returns 0 if the Startup key itself is missing, and
		/// Convert throws on a non-numeric value.
		/// </summary>
		private int GetIQFeedPort(IqFeedPortType iqFeedPortType)
		{
			int port = 0;
			
			RegistryKey subSoftwareTree = Registry.CurrentUser.OpenSubKey("Software\\DTN\\IQFeed\\Startup");
			if(subSoftwareTree == null)
			{
				return port;
			}
			
			switch(iqFeedPortType)
			{
				case IqFeedPortType.Level1:
					port = Convert.ToInt32(subSoftwareTree.GetValue("Level1Port", "5009"));
					break;
				case IqFeedPortType.Level2:
					port = Convert.ToInt32(subSoftwareTree.GetValue("Level2Port", "9200"));
					break;
				case IqFeedPortType.Lookup:
					port = Convert.ToInt32(subSoftwareTree.GetValue("LookupPort", "9100"));
					break;
				case IqFeedPortType.Admin:
					port = Convert.ToInt32(subSoftwareTree.GetValue("AdminPort", "9300"));
					break;
			}
			subSoftwareTree.Close();
			
			return port;
		}
		
		/// <summary>
		/// Drains queued live lines in order, forwarding only those whose TickId is above the last
		/// delivered one. During a download it first peeks at the head: if that tick is newer in
		/// both TickId and TimeStamp, it returns true without dequeuing, so the caller can
		/// re-request the gap. It returns false when the queue empties or the handler is disposed.
		/// </summary>
		private bool ProcessLiveTicksQueue()
		{
			long currTickId = 0;
			bool isFirstProcessed = true;
			while(_receivedLiveTicks.Count > 0)
			{
				if(_isDisposed)
					return false;

				if(!_historicalDownloadCompleted && isFirstProcessed)
				{
					// A TickId of 0 skips the comparison, and because isFirstProcessed stays true,
					// the check is tried again on the next pass.
					if(_lastProcessedMarketData.TickId != 0)
					{
						isFirstProcessed = false;
						string iqFeedData = Convert.ToString(_receivedLiveTicks.Peek());
						
						currTickId = 0;
						TORDETORMarketData currMarketData = ParseIQFeedData(iqFeedData, out currTickId);
						if (currTickId > _lastProcessedMarketData.TickId
							    && currMarketData.TimeStamp > _lastProcessedMarketData.TimeStamp) {
  	    				        return true;
	                    }
	                }
                }
						
				string streamedIQData = Convert.ToString(_receivedLiveTicks.Dequeue());
					
				currTickId = 0;
				TORDETORMarketData marketData = ParseIQFeedData(streamedIQData, out currTickId);
				// Ticks already covered by history are dropped without moving the mark.
				if (!(currTickId > _lastProcessedMarketData.TickId)) {
				    continue;
				}
				
				if (this.FeedConsumer != null) {
				    this.FeedConsumer.OnMarketDataReceived(marketData);
				}

                _lastProcessedMarketData = marketData;
            }
            return false;
		}
		
		public void Start()
		{
			// Start must run before SendHistoricalRequest, which sends through the provider
			// created here; the port is 0 when the registry key is missing.
			int providerPort = GetIQFeedPort(IqFeedPortType.Lookup);
			_providerHistorical = new Provider(_providerHistorical_DataReceived, "127.0.0.1", providerPort, ConnectionType.Tcp, "Historical");
			_providerHistorical.ReconnectionRequired = true;
			_providerHistorical.ReconnectionTryFrequency = 5;//reconnect in x seconds
			_providerHistorical.SocketDisconnected += SocketDisconnected;
			_providerHistorical.SocketReconnected += _providerHistorical_SocketReconnected;
			_providerHistorical.Start();
		}
		
		public void OnHistoricalDataReceived(string iqFeedData)
		{
			if (_isDisposed)
				return;
		
			string[] tokens = iqFeedData.Split(',');
			// A 12-field line is one tick: 1 timestamp as yyyy-MM-dd HH:mm:ss, 2 last, 3 volume, 5
			// bid, 6 ask and 7 tick id.
			if(tokens.Length == 12)
			{
				DateTime currDateTime = DateTime.ParseExact(tokens[1], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				string timeZoneDefinitionId = "Eastern Standard Time";
				DateTime dateTimeLocal = currDateTime;
				try
				{
					var timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneDefinitionId);
					var timeUtc = TimeZoneInfo.ConvertTimeToUtc(currDateTime, timeZone);
					dateTimeLocal = timeUtc.ToLocalTime();
				} catch{}
				
				TORDETORMarketData historicMarketData = new TORDETORMarketData()
				{
					Ask = Convert.ToDouble(tokens[6]),
					Bid = Convert.ToDouble(tokens[5]),
					Last = Convert.ToDouble(tokens[2]),
					Volume = Convert.ToInt64(tokens[3]),
					TimeStamp = dateTimeLocal,
					TickId = Convert.ToInt64(tokens[7]),
					IsRealTime = false
				};
				// a re-request starts at the last processed second inclusive: skip the ticks of it already sent
				if (historicMarketData.TickId <= _lastProcessedMarketData.TickId && !(historicMarketData.TimeStamp > _lastProcessedMarketData.TimeStamp))
					return;
		
				if (this.FeedConsumer != null) {
				    this.FeedConsumer.OnMarketDataReceived(historicMarketData);
				}
				
				// Advancing the mark here lets the ENDMSG step compare queued live ticks against
				// the newest historical one.
				_lastProcessedMarketData = historicMarketData;
			}
			else if(tokens.Length > 1 && tokens[1] == "!ENDMSG!")
			{
                // Sometimes the last tick of a historical request is not complete. 
                // If there are live data in the queue more than our last processed data,
                // request historical again.

				if(!_liveFeedRestarted)
				{
					// True means the first queued live tick is newer than the last historical one,
					// so history is requested again from that timestamp; the request also clears
					// the queue.
					if(ProcessLiveTicksQueue())
					{
						SendHistoricalRequest(_lastProcessedMarketData.TimeStamp, false);
					}
					else
					{
						// From here on, OnLiveDataReceived forwards lines directly instead of
						// queuing them.
						_historicalDownloadCompleted = true;
						
						if(HistoricalDownloadCompletedDelegate != null)
							HistoricalDownloadCompletedDelegate(this, new EventArgs());
						
					}			
			    }
                else
                {
                    // One extra request covers ticks missed while the live feed restarted; the
                    // flag is cleared so the next ENDMSG is judged normally.
                    _liveFeedRestarted = false;
                    SendHistoricalRequest(_lastProcessedMarketData.TimeStamp, false);
                }
			}		
		}
		
		public void OnLiveDataReceived(string iqFeedLiveData)
		{
			if (_isDisposed)
				return;
				
			//if historical feed is disconnected, do not send the data.
			if(_historicalFeedDisconnected)
				return;
				
			// During a download, live lines only wait in the queue and are judged at ENDMSG.
			if(!_historicalDownloadCompleted){
				_receivedLiveTicks.Enqueue(iqFeedLiveData);
				return;
			}
			
			//if there are unprocessed data left over, process them first.
            if(ProcessLiveTicksQueue())
                SendHistoricalRequest(_lastProcessedMarketData.TimeStamp, false);
            
            long tickId = 0;
            // Once the download is done, each live line is forwarded without a TickId comparison.
            TORDETORMarketData marketData = ParseIQFeedData(iqFeedLiveData, out tickId);
			if(FeedConsumer != null)
			{
				FeedConsumer.OnMarketDataReceived(marketData);
			}
			
			_lastProcessedMarketData = marketData;
		}
		
		/// <summary>
		/// After completion, history is re-requested at once; during a download the request is
		/// deferred until ENDMSG.
		/// </summary>
		public void OnLiveFeedRestarted()
		{
			if(_historicalDownloadCompleted)
			{
				SendHistoricalRequest(_lastProcessedMarketData.TimeStamp, false);
			}
			else
			{
				_liveFeedRestarted = true;
			}
		}

		/// <summary>
		/// Resets download state before sending, discarding queued live lines, any partial
		/// historical text and the completion flag. FeedConsumer must be non-null because its
		/// ConsumerId fills the request's last field.
		/// </summary>
		public void SendHistoricalRequest(DateTime fromTime, bool ignoreTimePart)
		{
			_receivedLiveTicks.Clear();
			_historicalPartialRawData = "";
			_historicalDownloadCompleted = false;
		
			// DateTime.MinValue repeats the previous start time.
			if(fromTime == DateTime.MinValue)
			{
				fromTime = _lastHistoricalRequestFromTime;
			}
			
			string msg = GenerateHistoricalRequest(this.Symbol, fromTime, FeedConsumer.ConsumerId, ignoreTimePart);
			_providerHistorical.SendData(msg);
			_lastHistoricalRequestFromTime = fromTime;
		}
		
		/// <summary>
		/// Setting the flag first makes later callbacks return early, which matters because the
		/// queue and the consumer are nulled below.
		/// </summary>
		public void Dispose()
		{
			_isDisposed = true;
			
			if (_providerHistorical != null)
				_providerHistorical.Stop();
			
			_receivedLiveTicks.Clear();
            _receivedLiveTicks = null;
			
			_providerHistorical = null;
			
			this.FeedConsumer = null;
		}

	}
}
