/*
 * Each test points the code at a loopback TcpListener through the registry and accepts its
 * connection as a Peer. It then reads the request lines sent, writes back CRLF-terminated IQFeed
 * replies, and checks what reaches the Consumer or the chart. The constructor records and replaces
 * LookupPort before the test body runs. Dispose closes the handler, stops the listener and writes
 * the recorded ports back. History tests keep one order: Start, accept, SendHistoricalRequest,
 * read the HTT line, queue any live ticks, then answer. The end marker line raises
 * HistoricalDownloadCompleted, which sets _completed, and every wait for a reply is bounded by
 * five seconds so a silent peer fails the test instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using NinjaTrader.Data;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Indicator;
using NinjaTrader.TORDETOR;
using Xunit;

namespace TORDETOR.Tests
{
	// The feed handler, Provider and OFAIQFeedManager against loopback servers that answer as IQFeed's lookup and
	// Level 1 ports do. The ports go where the code reads them (HKCU\Software\DTN\IQFeed\Startup); the former values
	// are put back afterwards. Needs the time zone "Eastern Standard Time" (on Linux: a link to America/New_York).
	[Collection("IQFeed registry")]
	public class FeedHandlerTests : IDisposable
	{
		private const string StartupKey = "Software\\DTN\\IQFeed\\Startup";
		/// <summary>
		/// xUnit builds a new class instance for each test, so each test gets its own listener on a
		/// free loopback port; StartHandler, the Provider test and the chart test all accept from
		/// it.
		/// </summary>
		private readonly TcpListener _lookup = Listen();
		/// <summary>
		/// Value names mapped to what they held before the test; null means the value did not
		/// exist, and Dispose then deletes it instead of writing it back.
		/// </summary>
		private readonly Dictionary<string, object> _formerPorts = new Dictionary<string, object>();
		private readonly Consumer _consumer = new Consumer();
		/// <summary>
		/// Set by the HistoricalDownloadCompleted handler that StartHandler attaches; tests wait on
		/// it, or read IsSet to prove completion has not happened yet.
		/// </summary>
		private readonly ManualResetEventSlim _completed = new ManualResetEventSlim();
		/// <summary>
		/// Null until StartHandler runs, so Dispose only disposes a handler that the test started.
		/// </summary>
		private TORDETORFeedHandler _handler;

		public FeedHandlerTests()
		{
			SetPort("LookupPort", _lookup);
		}

		public void Dispose()
		{
			if (_handler != null)
				_handler.Dispose();
			_lookup.Stop();
			using (RegistryKey startup = Registry.CurrentUser.CreateSubKey(StartupKey))
			{
				foreach (KeyValuePair<string, object> port in _formerPorts)
				{
					if (port.Value == null)
						startup.DeleteValue(port.Key, false);
					else
						startup.SetValue(port.Key, port.Value);
				}
			}
		}

		[Fact]
		public void History_lines_become_market_data_and_the_end_marker_completes_the_download()
		{
			// StartHandler hands back the accepted lookup connection; disposing it closes the
			// server side when the test ends.
			using (Peer lookup = StartHandler())
			{
				// Asks for ticks since 09:30:00 Eastern; the HTT line carries that time as
				// yyyyMMdd HHmmss and ends with c1, the same text as the Consumer's ConsumerId,
				// which also starts each answer line.
				_handler.SendHistoricalRequest(Eastern(9, 30, 0), false);
				Assert.Equal("HTT,@ESZ26,20261207 093000,,,,,1,c1,", lookup.ReadLine());

				// Fields read by the asserts: time, last, trade size, bid, ask and tick id at
				// positions 1, 2, 3, 5, 6 and 7. The second line is cut after 45, so the handler
				// has to keep the partial text until the rest arrives.
				lookup.Write("c1,2026-12-07 09:30:00,4500.25,5,5,4500.00,4500.25,1,C,43,01,\r\nc1,2026-12-07 09:30:01,45");
				Thread.Sleep(100);	// the rest of the line comes in another piece
				lookup.Write("00.50,3,8,4500.25,4500.50,2,C,43,01,\r\nc1,!ENDMSG!,\r\n");

				Assert.True(_completed.Wait(5000), "HistoricalDownloadCompleted did not fire");
				TORDETORMarketData[] received = _consumer.WaitFor(2);
				Assert.Equal(2, received.Length);
				// Volume takes the trade size field (5, then 3), not the field after it, which
				// reads 5, then 8.
				Assert.Equal(new[] { 4500.00, 4500.25, 4500.25, 5 }, new[] { received[0].Bid, received[0].Ask, received[0].Last, received[0].Volume });
				// The time written in Eastern comes back as the same instant in local time.
				Assert.Equal(Eastern(9, 30, 0), received[0].TimeStamp);
				Assert.Equal(new[] { 4500.25, 4500.50, 4500.50, 3 }, new[] { received[1].Bid, received[1].Ask, received[1].Last, received[1].Volume });
				Assert.Equal(Eastern(9, 30, 1), received[1].TimeStamp);
				Assert.Equal(new long[] { 1, 2 }, received.Select(m => m.TickId));
				Assert.All(received, m => Assert.False(m.IsRealTime));
			}
		}

		[Fact]
		public void Live_ticks_queued_during_the_download_are_merged_by_tick_id()
		{
			using (Peer lookup = StartHandler())
			{
				_handler.SendHistoricalRequest(Eastern(9, 30, 0), false);
				lookup.ReadLine();
				// Tick id 2 is the last field; the history below holds the same id, so this queued
				// tick must not be delivered a second time.
				_handler.OnLiveDataReceived("Q,@ESZ26,4500.25,4500.50,4500.50,3,12/07/2026,09:30:01t,2,");	// also in the history
				_handler.OnLiveDataReceived("Q,@ESZ26,4500.50,4500.75,4500.75,4,12/07/2026,09:30:01t,3,");
				// WaitFor(0) returns at once with whatever has arrived, proving that queued live
				// ticks are held back while the download runs.
				Assert.Empty(_consumer.WaitFor(0));

				lookup.Write("c1,2026-12-07 09:30:00,4500.25,5,5,4500.00,4500.25,1,C,43,01,\r\n"
					+ "c1,2026-12-07 09:30:01,4500.50,3,8,4500.25,4500.50,2,C,43,01,\r\nc1,!ENDMSG!,\r\n");
				Assert.True(_completed.Wait(5000), "HistoricalDownloadCompleted did not fire");
				// Sent after completion, so it goes straight to the consumer instead of into the
				// queue.
				_handler.OnLiveDataReceived("Q,@ESZ26,4500.75,4501.00,4501.00,1,12/07/2026,09:30:02t,4,");

				TORDETORMarketData[] received = _consumer.WaitFor(4);
				// History gives 1 and 2, the queued 2 is dropped as already delivered, the queued
				// 3 follows, then 4: four items, not five.
				Assert.Equal(new long[] { 1, 2, 3, 4 }, received.Select(m => m.TickId));
				Assert.Equal(new[] { false, false, true, true }, received.Select(m => m.IsRealTime));
				// From queued tick 3: its fifth field, 4500.75, became Last and its sixth, 4,
				// became Volume.
				Assert.Equal(4500.75, received[2].Last);
				Assert.Equal(4, received[2].Volume);
				Assert.Equal(Eastern(9, 30, 2), received[3].TimeStamp);
			}
		}

		[Fact]
		public void A_queued_live_tick_past_the_history_asks_for_the_missing_ticks_before_completing()
		{
			using (Peer lookup = StartHandler())
			{
				_handler.SendHistoricalRequest(Eastern(9, 30, 0), false);
				lookup.ReadLine();
				// Tick id 4 is ahead of the history's last id, 2, so ids 3 and up fall in a gap
				// between them.
				_handler.OnLiveDataReceived("Q,@ESZ26,4500.50,4500.75,4500.75,2,12/07/2026,09:30:04t,4,");
				lookup.Write("c1,2026-12-07 09:30:01,4500.50,3,8,4500.25,4500.50,2,C,43,01,\r\nc1,!ENDMSG!,\r\n");

				// The follow-up request starts at the time of the last history tick, 09:30:01, not
				// at the first request's 09:30:00.
				Assert.Equal("HTT,@ESZ26,20261207 093001,,,,,1,c1,", lookup.ReadLine());
				Assert.False(_completed.IsSet);
				lookup.Write("c1,2026-12-07 09:30:01,4500.50,3,8,4500.25,4500.50,2,C,43,01,\r\n"	// the asked second again
					+ "c1,2026-12-07 09:30:03,4500.25,1,9,4500.25,4500.50,3,C,43,01,\r\n"
					+ "c1,2026-12-07 09:30:04,4500.75,2,11,4500.50,4500.75,4,C,43,01,\r\nc1,!ENDMSG!,\r\n");
				Assert.True(_completed.Wait(5000), "HistoricalDownloadCompleted did not fire");
				// Tick 2 is sent in both answers, and tick 4 is both queued and in the history;
				// each reaches the consumer only once.
				Assert.Equal(new long[] { 2, 3, 4 }, _consumer.WaitFor(3).Select(m => m.TickId));
			}
		}

		[Fact]
		public void A_Level1_restart_during_the_download_asks_once_more_then_completes()
		{
			using (Peer lookup = StartHandler())
			{
				_handler.SendHistoricalRequest(Eastern(9, 30, 0), false);
				lookup.ReadLine();
				// With the restart flagged, the end marker does not complete the download; it
				// triggers another HTT from the last history time.
				_handler.OnLiveFeedRestarted();
				lookup.Write("c1,2026-12-07 09:30:01,4500.50,3,8,4500.25,4500.50,2,C,43,01,\r\nc1,!ENDMSG!,\r\n");

				Assert.Equal("HTT,@ESZ26,20261207 093001,,,,,1,c1,", lookup.ReadLine());
				// An answer holding only the end marker is enough to complete.
				lookup.Write("c1,!ENDMSG!,\r\n");
				Assert.True(_completed.Wait(5000), "HistoricalDownloadCompleted did not fire");
			}
		}

		[Fact]
		public void IQFeed_symbols_carry_the_futures_month_the_continuous_mark_or_the_option_code()
		{
			// The provider root is set explicitly; the expiry given becomes the H27 suffix.
			NinjaTrader.Cbi.MasterInstrument es = new NinjaTrader.Cbi.MasterInstrument("ES", NinjaTrader.Cbi.InstrumentType.Future, 0.25, 50);
			es.SetProviderName(NinjaTrader.Cbi.Provider.IQFeed, "@ES");
			Assert.Equal("@ESH27", InstrumentConverter.GetIQFeedSymbol(new NinjaTrader.Cbi.Instrument(es, new DateTime(2027, 3, 19))));
			// DateTime.MinValue as expiry gives a continuous symbol: # in place of the month, and
			// #C once the merge policy is back-adjusted.
			Assert.Equal("@ES#", InstrumentConverter.GetIQFeedSymbol(new NinjaTrader.Cbi.Instrument(es, DateTime.MinValue)));
			es.MergePolicy = NinjaTrader.Data.MergePolicy.BackAdjusted;
			Assert.Equal("@ES#C", InstrumentConverter.GetIQFeedSymbol(new NinjaTrader.Cbi.Instrument(es, DateTime.MinValue)));

			NinjaTrader.Cbi.MasterInstrument aapl = new NinjaTrader.Cbi.MasterInstrument("AAPL", NinjaTrader.Cbi.InstrumentType.Option, 0.01, 100);
			NinjaTrader.Cbi.Instrument put = new NinjaTrader.Cbi.Instrument(aapl, new DateTime(2027, 3, 19)) { Right = NinjaTrader.Cbi.Right.Put, StrikePrice = 172.5 };
			// An option's symbol adds expiry and strike after the root; a stock keeps its bare
			// root.
			Assert.Equal("AAPL2719O172.5", InstrumentConverter.GetIQFeedSymbol(put));
			Assert.Equal("AAPL", InstrumentConverter.GetIQFeedSymbol(new NinjaTrader.Cbi.Instrument(
				new NinjaTrader.Cbi.MasterInstrument("AAPL", NinjaTrader.Cbi.InstrumentType.Stock, 0.01, 1), DateTime.MinValue)));
		}

		[Fact]
		public void Provider_connects_again_after_the_connection_drops()
		{
			var received = new StringBuilder();
			var disconnected = new ManualResetEventSlim();
			var reconnected = new ManualResetEventSlim();
			// The callback receives raw bytes and a count; the lock guards the StringBuilder that
			// the asserting thread polls.
			var provider = new Provider((data, length) => { lock (received) received.Append(Encoding.ASCII.GetString(data, 0, length)); },
				"127.0.0.1", ((IPEndPoint)_lookup.LocalEndpoint).Port, ConnectionType.Tcp, "test");
			provider.ReconnectionRequired = true;
			// A low retry setting keeps the reconnect inside the five-second wait below.
			provider.ReconnectionTryFrequency = 1;
			provider.SocketDisconnected += (s, e) => disconnected.Set();
			provider.SocketReconnected += (s, e) => reconnected.Set();
			provider.Start();
			try
			{
				// Accepts the Provider's first connection and closes it at once, which is the drop
				// the Provider must notice.
				new Peer(_lookup).Dispose();
				Assert.True(disconnected.Wait(5000), "SocketDisconnected did not fire");
				// The next accept on the same listener is the Provider's reconnect.
				using (Peer server = new Peer(_lookup))
				{
					Assert.True(reconnected.Wait(5000), "SocketReconnected did not fire");
					provider.SendData("ping\r\n");
					// ReadLine strips the CRLF that SendData sent.
					Assert.Equal("ping", server.ReadLine());
					server.Write("pong");
					// Received bytes may arrive in pieces, so the test polls the accumulated text
					// until it matches.
					Assert.True(SpinWait.SpinUntil(() => { lock (received) return received.ToString() == "pong"; }, 5000));
				}
			}
			finally
			{
				provider.Stop();
			}
		}

		[Fact]
		public void A_DataType1_chart_takes_its_history_then_the_symbols_trades_from_IQFeed()
		{
			TcpListener level1Listener = Listen();
			// The chart's Level 1 connection reads this value from the same key; the constructor
			// already set LookupPort.
			SetPort("Level1Port", level1Listener);
			Bars bars = TestChart.NewBars(1);
			ChartControl chart = new ChartControl(bars) { Size = new Size(1200, 600) };
			chart.AddIndicator(new TORDETORDataClassification());
			try
			{
				chart.StartIndicators();	// TORDETOR/Ninja subscribes once the history is in
				TestChart.Paint(chart);		// the first paint asks for the history
				// The first lookup connection carries the chart's history request. Its ninth field
				// (index 8) is the request id, which each answer line must begin with.
				using (Peer history = new Peer(_lookup))
				{
					string[] request = history.ReadLine().Split(',');
					// The chart's symbol goes out without the @ prefix used in the handler tests.
					Assert.Equal(new[] { "HTT", "ESH27" }, request.Take(2));
					history.Write(request[8] + ",2026-12-07 10:00:00,4500.25,5,5,4500.00,4500.25,1,C,43,01,\r\n"
						+ request[8] + ",2026-12-07 10:00:01,4500.50,3,8,4500.25,4500.50,2,C,43,01,\r\n" + request[8] + ",!ENDMSG!,\r\n");
				}
				using (Peer level1 = new Peer(level1Listener))
				using (Peer gap = new Peer(_lookup))
				{
					// Only after the history is in does the Level 1 connection open: it first
					// selects update fields, then watches the symbol with w followed by the
					// symbol.
					Assert.StartsWith("S,SELECT UPDATE FIELDS,", level1.ReadLine());
					Assert.Equal("wESH27", level1.ReadLine());
					// A second lookup connection asks from the last history tick, 10:00:01, to
					// cover ticks between the history and the live stream.
					string[] request = gap.ReadLine().Split(',');
					Assert.Equal("HTT,ESH27,20261207 100001", string.Join(",", request.Take(3)));
					// An answer holding only the end marker finishes the gap download, so live
					// ticks can pass.
					gap.Write(request[8] + ",!ENDMSG!,\r\n");
					level1.Write("Q,ESH27,4500.75,4501.00,4500.75,4,12/07/2026,10:00:02b,3,\r\n"	// a bid update, no trade
						+ "Q,NQH27,16000.00,16000.25,16000.25,1,12/07/2026,10:00:02t,4,\r\n"
						+ "Q,ESH27,4500.50,4500.75,4500.75,4,12/07/2026,10:00:02t,5,\r\n");

					TORDETORLogic logic = ((TORDETORBarsType)bars.BarsType).TORDETORLogicObject;
					// Polls until the live trade's Eastern time shows up as the last tick
					// processed.
					Assert.True(SpinWait.SpinUntil(() => logic.LastTickTimeStamp == Eastern(10, 0, 2), 5000), "the live trade did not come");
					List<TORDETORCandleRow> rows = logic.Candles.Last().CandleRows;
					// Every trade here printed at its ask price, and each size sits in AskVolume
					// on that price's row.
					Assert.Equal(new[] { 5, 3, 4 }, new[] { 4500.25, 4500.5, 4500.75 }.Select(p => rows.Single(r => r.PriceScale == p).AskVolume));
					// 5 + 3 + 4 = 12: the two history trades and the one live ESH27 trade; the bid
					// update and the NQH27 line add nothing.
					Assert.Equal(12, rows.Sum(r => r.AskVolume + r.BidVolume));
					Assert.Equal(4500.75, bars.GetClose(bars.Count - 1));
				}
			}
			finally
			{
				chart.RemoveIndicator(chart.Indicators[0]);
				level1Listener.Stop();
			}
		}

		private Peer StartHandler()
		{
			// The handler connects to the lookup port during Start, so the Peer below receives
			// that connection.
			_handler = new TORDETORFeedHandler(_consumer, "@ESZ26");
			// Attached before Start, so no completion can fire unobserved.
			_handler.HistoricalDownloadCompleted += (s, e) => _completed.Set();
			_handler.Start();
			return new Peer(_lookup);
		}

		private void SetPort(string name, TcpListener listener)
		{
			using (RegistryKey startup = Registry.CurrentUser.CreateSubKey(StartupKey))
			{
				_formerPorts[name] = startup.GetValue(name);
				startup.SetValue(name, ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
			}
		}

		private static TcpListener Listen()
		{
			// Port 0 lets the operating system choose a free port; LocalEndpoint reports it once
			// Start has run.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			return listener;
		}

		// 7 Dec 2026 at that US Eastern time (EST, UTC-5), in local time as the handler gives and takes it
		private static DateTime Eastern(int hour, int minute, int second)
		{
			// Eastern(9, 30, 0) gives 14:30:00 UTC, then that instant in the machine's zone.
			return new DateTime(2026, 12, 7, hour + 5, minute, second, DateTimeKind.Utc).ToLocalTime();
		}

		private sealed class Peer : IDisposable
		{
			private readonly TcpClient _client;
			private readonly StreamReader _reader;

			public Peer(TcpListener listener)
			{
				// Waits at most five seconds for a client; Result is then the accepted socket.
				var accept = listener.AcceptTcpClientAsync();
				Assert.True(accept.Wait(5000), "no connection came");
				_client = accept.Result;
				// A silent client makes ReadLine throw after five seconds instead of blocking the
				// test.
				_client.ReceiveTimeout = 5000;
				_reader = new StreamReader(_client.GetStream(), Encoding.ASCII);
			}

			public string ReadLine()
			{
				return _reader.ReadLine();
			}

			public void Write(string text)
			{
				byte[] bytes = Encoding.ASCII.GetBytes(text);
				// Writes go straight to the stream, not through the reader, so a piece of a line
				// reaches the client exactly as cut.
				_client.GetStream().Write(bytes, 0, bytes.Length);
			}

			public void Dispose()
			{
				// Closing the client is how the Provider test drops its connection.
				_client.Close();
			}
		}

		private sealed class Consumer : IFeedConsumer
		{
			private readonly List<TORDETORMarketData> _received = new List<TORDETORMarketData>();

			public string ConsumerId
			{
				// The same text appears as the request id in the HTT lines that these tests read.
				get { return "c1"; }
			}

			public void OnMarketDataReceived(TORDETORMarketData marketData)
			{
				// Called from the handler's side; PulseAll wakes any WaitFor blocked on the same
				// list.
				lock (_received)
				{
					_received.Add(marketData);
					Monitor.PulseAll(_received);
				}
			}

			// what has come so far, once there are count items or 5 seconds have passed
			public TORDETORMarketData[] WaitFor(int count)
			{
				DateTime until = DateTime.UtcNow.AddSeconds(5);
				lock (_received)
				{
					TimeSpan left;
					// The remaining time is recomputed on each pass, so early wakeups never
					// stretch the five-second limit; a count of 0 returns at once.
					while (_received.Count < count && (left = until - DateTime.UtcNow) > TimeSpan.Zero)
						Monitor.Wait(_received, left);
					return _received.ToArray();
				}
			}
		}
	}
}
