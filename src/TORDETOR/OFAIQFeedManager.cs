/*
 * Process-wide hub for live IQFeed trades. Its first use opens one Level 1 connection, selects the
 * update fields and keeps one TORDETORFeedHandler per subscriber and symbol. Incoming bytes are
 * cut into lines; only trade lines reach the handlers of their symbol. A symbol is watched when
 * its first handler arrives and unwatched when its last leaves. After a reconnect, the field
 * selection is resent, every handler is told, and each symbol is watched again. _feedHandlers is
 * changed only under its lock, and handlers are called on copies taken by Snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// Live trades straight from IQFeed's Level 1 port: one connection for all charts, one TORDETORFeedHandler
	/// per subscribed consumer and symbol, which first fills the gap since <c>from</c> from the lookup port.
	/// </summary>
	public class OFAIQFeedManager
	{
		// the fields TORDETORFeedHandler.ParseIQFeedData reads: Q,symbol,bid,ask,last,size,MM/dd/yyyy,HH:mm:ss + trade type,tick id
		private const string UpdateFields = "S,SELECT UPDATE FIELDS,Bid,Ask,Last,Incremental Volume,Last Trade Date,Last Trade Time,TickID\r\n";

		/// <summary>
		/// Lazy delays the connection until Instance is first read and builds it once even if
		/// several threads race.
		/// </summary>
		private static readonly Lazy<OFAIQFeedManager> _instance = new Lazy<OFAIQFeedManager>(() => new OFAIQFeedManager());

		private readonly List<TORDETORFeedHandler> _feedHandlers = new List<TORDETORFeedHandler>();
		private readonly Provider _providerLevel1;
		/// <summary>
		/// Text after the last '\n' of a read, kept until the next read completes the line. Only
		/// the Provider's reading thread uses it.
		/// </summary>
		private string _partialRawData = "";

		private OFAIQFeedManager()
		{
			// ReconnectionRequired is set before Start, so a failed first connect does not throw
			// and the reading thread keeps retrying. The UpdateFields sent next is dropped while
			// unconnected, and the reconnect handler sends it again.
			_providerLevel1 = new Provider(_providerLevel1_DataReceived, "127.0.0.1", GetLevel1Port(), ConnectionType.Tcp, "Level1");
			_providerLevel1.ReconnectionRequired = true;
			_providerLevel1.ReconnectionTryFrequency = 5;
			_providerLevel1.SocketReconnected += _providerLevel1_SocketReconnected;
			_providerLevel1.Start();
			_providerLevel1.SendData(UpdateFields);
		}

		public static OFAIQFeedManager Instance
		{
			get { return _instance.Value; }
		}

		public bool ConnectedWithIQFeed
		{
			get { return _providerLevel1.Connected; }
		}

		/// <summary>
		/// The handler is started before it is listed. A second subscriber to the same symbol sends
		/// no watch. The history request goes out after registration, outside the lock.
		/// </summary>
		public void Subscribe(IFeedConsumer consumer, string symbol, DateTime from)
		{
			TORDETORFeedHandler feedHandler = new TORDETORFeedHandler(consumer, symbol);
			feedHandler.Start();
			bool watched;
			lock (_feedHandlers)
			{
				watched = _feedHandlers.Any(h => h.Symbol == symbol);
				_feedHandlers.Add(feedHandler);
				if (!watched)
					_providerLevel1.SendData("w" + symbol + "\r\n");
			}
			feedHandler.SendHistoricalRequest(from, false);
		}

		/// <summary>
		/// Only the first handler matching both consumer and symbol goes. Unwatch is sent only if
		/// one was found and no other handler has the symbol. Dispose runs outside the lock.
		/// </summary>
		public void UnSubscribe(IFeedConsumer consumer, string symbol)
		{
			TORDETORFeedHandler feedHandler;
			bool watched;
			lock (_feedHandlers)
			{
				feedHandler = _feedHandlers.FirstOrDefault(h => h.FeedConsumer == consumer && h.Symbol == symbol);
				_feedHandlers.Remove(feedHandler);
				watched = _feedHandlers.Any(h => h.Symbol == symbol);
				if (feedHandler != null && !watched)
					_providerLevel1.SendData("r" + symbol + "\r\n");
			}
			if (feedHandler == null)
				return;
			feedHandler.Dispose();
		}

		private void _providerLevel1_SocketReconnected(object sender, EventArgs e)
		{
			_providerLevel1.SendData(UpdateFields);
			// Handlers are told before their symbols are watched again.
			foreach (TORDETORFeedHandler feedHandler in Snapshot())
				feedHandler.OnLiveFeedRestarted();
			foreach (string symbol in Snapshot().Select(h => h.Symbol).Distinct())
				_providerLevel1.SendData("w" + symbol + "\r\n");
		}

		private void _providerLevel1_DataReceived(byte[] receivedData, int dataLength)
		{
			// For example, "Q,A,...\r\nQ,B" splits into "Q,A,...\r" and "Q,B". The first is
			// handled; "Q,B" waits for the rest of its line.
			string[] lines = (_partialRawData + Encoding.ASCII.GetString(receivedData, 0, dataLength)).Split('\n');
			_partialRawData = lines[lines.Length - 1];
			for (int i = 0; i < lines.Length - 1; i++)
			{
				string line = lines[i].TrimEnd('\r');
				string[] tokens = line.Split(',');
				// trades only: the last character of the time tells a trade (t, or T out of hours) from a bid or ask update
				if (tokens.Length < 9 || tokens[0] != "Q" || !tokens[7].EndsWith("t", StringComparison.OrdinalIgnoreCase))
					continue;
				foreach (TORDETORFeedHandler feedHandler in Snapshot())
				{
					if (feedHandler.Symbol == tokens[1])
						feedHandler.OnLiveDataReceived(line);
				}
			}
		}

		/// <summary>
		/// A copy taken under the lock, so handlers run without holding it, and concurrent
		/// Subscribe or UnSubscribe calls cannot change the list being looped over.
		/// </summary>
		private TORDETORFeedHandler[] Snapshot()
		{
			lock (_feedHandlers)
				return _feedHandlers.ToArray();
		}

		private static int GetLevel1Port()
		{
			// Falls back to 5009 when the key or value is missing. A stored value that is not a
			// number makes Convert throw.
			using (RegistryKey startup = Registry.CurrentUser.OpenSubKey("Software\\DTN\\IQFeed\\Startup"))
				return Convert.ToInt32(startup == null ? "5009" : startup.GetValue("Level1Port", "5009"));
		}
	}
}
