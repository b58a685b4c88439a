// Stands in for DTN IQFeed's local client IQConnect (not to be had here): serves one symbol's tick file on 127.0.0.1.
//
//   mono IQFeed.exe --ticks FILE --symbol SYM [--live N] [--speed X] [--lookup-port 9100] [--level1-port 5009] [--resume]
//
// FILE: one trade a line, "time, bid, ask, last, volume", times US Eastern (lines that don't start with a time are skipped).
// The last N ticks of the file are "live": they come due from the first Level 1 watch of SYM on, with their own
// spacing divided by X, and go to every connection watching SYM; the ticks before them, and each live tick once due,
// are history. Lookup port: "HTT,SYM,yyyyMMdd HHmmss,[end],...,[request id]," gets the ticks between start and end
// (both whole seconds, inclusive; an end with no time is that date's 00:00:00, no end is now). Level 1 port: "wSYM"
// watches, "rSYM" unwatches. The ports go to HKCU\Software\DTN\IQFeed\Startup (LookupPort, Level1Port), where IQConnect
// keeps them. --resume keeps the previous run's live clock, so a restart goes on where it was instead of starting over.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;

namespace IQFeedStandIn
{
	internal static class Program
	{
		private class Tick
		{
			public DateTime Time;
			public DateTime Second;	// Time without its fraction: IQFeed's times are whole seconds
			public string Bid, Ask, Last;
			public long Volume, TotalVolume, Id;
		}

		private class Level1Client
		{
			public StreamWriter Writer;
			public readonly HashSet<string> Watched = new HashSet<string>();
		}

		private static readonly object _sync = new object();
		private static readonly List<Level1Client> _level1Clients = new List<Level1Client>();
		private static readonly ManualResetEvent _watched = new ManualResetEvent(false);
		private static readonly List<Tick> _ticks = new List<Tick>();
		private static string _symbol;
		private static int _released;	// ticks before this index have happened

		private static int Main(string[] args)
		{
			var options = new Dictionary<string, string>();
			for (int i = 0; i < args.Length; i++)
				options[args[i]] = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "";
			if (!options.ContainsKey("--ticks") || !options.ContainsKey("--symbol"))
			{
				Console.Error.WriteLine("usage: IQFeed.exe --ticks FILE --symbol SYM [--live N] [--speed X] [--lookup-port 9100] [--level1-port 5009] [--resume]");
				return 2;
			}
			_symbol = options["--symbol"];
			int lookupPort = int.Parse(Option(options, "--lookup-port", "9100"));
			int level1Port = int.Parse(Option(options, "--level1-port", "5009"));
			int live = int.Parse(Option(options, "--live", "0"));
			double speed = double.Parse(Option(options, "--speed", "1"), CultureInfo.InvariantCulture);

			long totalVolume = 0;
			foreach (string line in File.ReadLines(options["--ticks"]))
			{
				string[] fields = line.Split(',').Select(f => f.Trim()).ToArray();
				DateTime time;
				if (fields.Length < 5 || !DateTime.TryParse(fields[0], CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
					continue;
				if (_ticks.Count > 0 && _ticks[_ticks.Count - 1].Time.Date != time.Date)
					totalVolume = 0;
				long volume = long.Parse(fields[4], CultureInfo.InvariantCulture);
				totalVolume += volume;
				_ticks.Add(new Tick { Time = time, Second = time.AddTicks(-(time.Ticks % TimeSpan.TicksPerSecond)), Bid = fields[1], Ask = fields[2], Last = fields[3], Volume = volume, TotalVolume = totalVolume, Id = _ticks.Count + 1 });
			}
			int firstLive = Math.Max(0, _ticks.Count - live);
			_released = firstLive;

			Listen(lookupPort, ServeLookup);
			Listen(level1Port, ServeLevel1);
			using (RegistryKey startup = Registry.CurrentUser.CreateSubKey("Software\\DTN\\IQFeed\\Startup"))
			{
				startup.SetValue("LookupPort", lookupPort.ToString(CultureInfo.InvariantCulture));
				startup.SetValue("Level1Port", level1Port.ToString(CultureInfo.InvariantCulture));
			}
			Console.WriteLine("IQFeed stand-in: {0}, {1} ticks ({2} live), lookup port {3}, Level 1 port {4}", _symbol, _ticks.Count, _ticks.Count - firstLive, lookupPort, level1Port);

			if (firstLive < _ticks.Count)
				ReplayLive(firstLive, speed, options.ContainsKey("--resume"));
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		private static string Option(Dictionary<string, string> options, string name, string otherwise)
		{
			string value;
			return options.TryGetValue(name, out value) ? value : otherwise;
		}

		private static void ReplayLive(int firstLive, double speed, bool resume)
		{
			DateTime liveStart;	// UTC, when the first live tick is due
			using (RegistryKey standIn = Registry.CurrentUser.CreateSubKey("Software\\DTN\\IQFeed\\StandIn"))
			{
				object stored = standIn.GetValue("LiveStart");
				if (resume && stored != null)
				{
					liveStart = new DateTime(Convert.ToInt64(stored), DateTimeKind.Utc);
				}
				else
				{
					Console.WriteLine("live ticks start with the first Level 1 watch of {0}", _symbol);
					_watched.WaitOne();
					liveStart = DateTime.UtcNow;
					standIn.SetValue("LiveStart", liveStart.Ticks.ToString(CultureInfo.InvariantCulture));
				}
			}
			for (int k = firstLive; k < _ticks.Count; k++)
			{
				Tick tick = _ticks[k];
				TimeSpan wait = liveStart.AddTicks((long)((tick.Time - _ticks[firstLive].Time).Ticks / speed)) - DateTime.UtcNow;
				if (wait > TimeSpan.Zero)
					Thread.Sleep(wait);
				string update = string.Format(CultureInfo.InvariantCulture, "Q,{0},{1},{2},{3},{4},{5:MM/dd/yyyy},{5:HH:mm:ss}t,{6},", _symbol, tick.Bid, tick.Ask, tick.Last, tick.Volume, tick.Time, tick.Id);
				lock (_sync)
				{
					_released = k + 1;
					foreach (Level1Client client in _level1Clients.Where(c => c.Watched.Contains(_symbol)))
						Send(client.Writer, update);
				}
				Console.WriteLine("live: " + update);
			}
			Console.WriteLine("live: all {0} ticks sent", _ticks.Count - firstLive);
		}

		private static void ServeLookup(StreamReader reader, StreamWriter writer)
		{
			string request;
			while ((request = reader.ReadLine()) != null)
			{
				string[] fields = request.Split(',');
				if (fields[0] != "HTT" || fields.Length < 4)
					continue;
				string prefix = fields.Length > 8 && fields[8] != "" ? fields[8] + "," : "";
				DateTime from = RequestTime(fields[2], DateTime.MinValue);
				DateTime to = RequestTime(fields[3], DateTime.MaxValue);
				int released;
				lock (_sync)
					released = _released;
				var answer = new StringBuilder();
				int count = 0;
				foreach (Tick tick in _ticks.Take(fields[1] == _symbol ? released : 0).Where(t => t.Second >= from && t.Second <= to))
				{
					answer.AppendFormat(CultureInfo.InvariantCulture, "{0}{1:yyyy-MM-dd HH:mm:ss},{2},{3},{4},{5},{6},{7},C,43,01,\r\n", prefix, tick.Time, tick.Last, tick.Volume, tick.TotalVolume, tick.Bid, tick.Ask, tick.Id);
					count++;
				}
				if (count == 0)
					answer.Append(prefix + "E,!NO_DATA!,\r\n");
				answer.Append(prefix + "!ENDMSG!,\r\n");
				writer.Write(answer.ToString());
				writer.Flush();
				Console.WriteLine("lookup: {0} -> {1} ticks", request, count);
			}
		}

		private static void ServeLevel1(StreamReader reader, StreamWriter writer)
		{
			var client = new Level1Client { Writer = writer };
			lock (_sync)
				_level1Clients.Add(client);
			try
			{
				string request;
				while ((request = reader.ReadLine()) != null)
				{
					if (request.Length < 2)
						continue;
					string symbol = request.Substring(1);
					lock (_sync)
					{
						if (request[0] == 'w' && symbol == _symbol)
						{
							client.Watched.Add(symbol);
							_watched.Set();
						}
						else if (request[0] == 'w')
							Send(writer, "n," + symbol + ",");
						else if (request[0] == 'r')
							client.Watched.Remove(symbol);
					}
					Console.WriteLine("level 1: " + request);
				}
			}
			finally
			{
				lock (_sync)
					_level1Clients.Remove(client);
			}
		}

		private static DateTime RequestTime(string text, DateTime none)
		{
			text = text.Trim();
			return text == "" ? none : DateTime.ParseExact(text, new[] { "yyyyMMdd HHmmss", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
		}

		private static void Send(StreamWriter writer, string line)
		{
			try
			{
				writer.Write(line + "\r\n");
				writer.Flush();
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
		}

		private static void Listen(int port, Action<StreamReader, StreamWriter> serve)
		{
			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			new Thread(() =>
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					new Thread(() =>
					{
						try
						{
							using (client)
								serve(new StreamReader(client.GetStream(), Encoding.ASCII), new StreamWriter(client.GetStream(), Encoding.ASCII));
						}
						catch (Exception ex)
						{
							Console.WriteLine("connection closed: " + ex.Message);
						}
					}) { IsBackground = true }.Start();
				}
			}) { IsBackground = true }.Start();
		}
	}
}
