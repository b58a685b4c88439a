// Stand-in for NinjaTrader 7 (NinjaTrader.Core.dll), the host program that loads TORDETOR: the NinjaTrader.Cbi
// types that the add-on names (instruments, log, globals), doing what NinjaTrader does with them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace NinjaTrader.Cbi
{
	/// <summary>
	/// Only four instrument kinds here; NinjaTrader's InstrumentType also has a currency kind,
	/// which this stub cannot represent.
	/// </summary>
	public enum InstrumentType { Stock, Future, Index, Option }

	/// <summary>
	/// IQFeed is the only provider here, while NinjaTrader's Provider lists its many data and
	/// brokerage connections.
	/// </summary>
	public enum Provider { IQFeed }

	public enum Right { Call, Put }

	/// <summary>
	/// Only two levels here; NinjaTrader's LogLevel also has information and alert levels.
	/// </summary>
	public enum LogLevel { Warning, Error }

	public class MasterInstrument
	{
		private readonly Dictionary<Provider, string> _providerNames = new Dictionary<Provider, string>();

		public MasterInstrument(string name, InstrumentType instrumentType, double tickSize, double pointValue)
		{
			Name = name;
			InstrumentType = instrumentType;
			TickSize = tickSize;
			PointValue = pointValue;
		}

		public string Name { get; private set; }
		public InstrumentType InstrumentType { get; private set; }
		public double TickSize { get; set; }
		public double PointValue { get; set; }
		public NinjaTrader.Data.MergePolicy MergePolicy { get; set; }

		/// <summary>The symbol a data provider knows this instrument by; its own name unless one was set.</summary>
		public string GetProviderName(Provider provider)
		{
			string name;
			return _providerNames.TryGetValue(provider, out name) ? name : Name;
		}

		public void SetProviderName(Provider provider, string name)
		{
			_providerNames[provider] = name;
		}

		public double Round2TickSize(double price)
		{
			return Math.Round(Math.Round(price / TickSize) * TickSize, 10);
		}

		public string FormatPrice(double price)
		{
			int decimals = 0;
			while (decimals < 10 && Math.Abs(TickSize * Math.Pow(10, decimals) - Math.Round(TickSize * Math.Pow(10, decimals))) > 1e-9)
				decimals++;
			return Round2TickSize(price).ToString("F" + decimals, Globals.CurrentCulture);
		}
	}

	public class Instrument
	{
		public Instrument(MasterInstrument masterInstrument, DateTime expiry)
		{
			MasterInstrument = masterInstrument;
			Expiry = expiry;
			FullName = masterInstrument.InstrumentType == InstrumentType.Future
				? masterInstrument.Name + " " + (expiry == DateTime.MinValue ? "##-##" : expiry.ToString("MM-yy", CultureInfo.InvariantCulture))
				: masterInstrument.Name;
		}

		public MasterInstrument MasterInstrument { get; private set; }
		public DateTime Expiry { get; private set; }
		public string FullName { get; private set; }
		public Right Right { get; set; }
		public double StrikePrice { get; set; }

		public override string ToString()
		{
			return FullName;
		}
	}

	public class LogEventArgs : EventArgs
	{
		public LogEventArgs(string message, LogLevel logLevel)
		{
			Message = message;
			LogLevel = logLevel;
		}

		public string Message { get; private set; }
		public LogLevel LogLevel { get; private set; }

		/// <summary>NinjaTrader's log; here the messages go to the console and to whoever listens.</summary>
		public static event EventHandler<LogEventArgs> Logged;

		public static void ProcessEventArgs(LogEventArgs e)
		{
			Console.WriteLine("{0:HH:mm:ss} {1}: {2}", DateTime.Now, e.LogLevel, e.Message);
			EventHandler<LogEventArgs> handler = Logged;
			if (handler != null)
				handler(null, e);
		}
	}

	public static class Globals
	{
		public static readonly DateTime MinDate = new DateTime(1800, 1, 1);

		public static CultureInfo CurrentCulture
		{
			get { return CultureInfo.CurrentCulture; }
		}

		public static Pen Clone(Pen pen)
		{
			return pen == null ? null : (Pen)pen.Clone();
		}
	}
}
