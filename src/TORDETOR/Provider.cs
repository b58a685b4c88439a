/*
 * TCP client with one background reading thread per Start. Start connects synchronously, then the
 * thread hands each read to the delegate. When a read yields nothing, the thread closes the
 * client. If reconnection is wanted, it raises SocketDisconnected, retries every interval until it
 * connects or Stop is called, then raises SocketReconnected. _sync guards _client between
 * SendData, TryConnect and Close.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NinjaTrader.TORDETOR
{
	/// <summary>
	/// TCP client of one IQFeed port: hands the received bytes to the delegate from its own thread and,
	/// when asked to, connects again after the connection drops.
	/// </summary>
	public class Provider
	{
		private readonly FeedReceivedDelegate _onData;
		private readonly string _host;
		private readonly int _port;
		private readonly string _name;
		/// <summary>
		/// Guards _client for writers. Read takes its own copy without it.
		/// </summary>
		private readonly object _sync = new object();
		private TcpClient _client;
		/// <summary>
		/// volatile so the reading thread sees Stop at its next test.
		/// </summary>
		private volatile bool _stopped;

		public Provider(FeedReceivedDelegate onData, string host, int port, ConnectionType type, string name)
		{
			_onData = onData;
			_host = host;
			_port = port;
			_name = name;
			// Retry interval in seconds; values below 1 wait 1 second.
			ReconnectionTryFrequency = 5;
		}

		public bool ReconnectionRequired { get; set; }
		public int ReconnectionTryFrequency { get; set; }	//seconds
		/// <summary>
		/// Reports only whether a client is held; it does not probe the socket.
		/// </summary>
		public bool Connected { get { return _client != null; } }

		public event EventHandler SocketDisconnected;
		public event EventHandler SocketReconnected;

		/// <summary>Connects (at once, so that SendData may follow) and starts the reading thread.</summary>
		public void Start()
		{
			_stopped = false;
			// Throws only when the first connect fails and no reconnection is wanted. Otherwise
			// the thread starts with no client, raises SocketDisconnected and retries.
			if (!TryConnect() && !ReconnectionRequired)
				throw new SocketException((int)SocketError.ConnectionRefused);
			new Thread(Read) { IsBackground = true, Name = "Provider " + _name }.Start();
		}

		public void SendData(string data)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(data);
			lock (_sync)
			{
				try
				{
					// While disconnected, data is dropped rather than queued, and I/O errors are
					// swallowed.
					if (_client != null)
						_client.GetStream().Write(bytes, 0, bytes.Length);
				}
				catch (IOException) { }
				catch (InvalidOperationException) { }
			}
		}

		/// <summary>May be called from inside the delegate: the reading thread ends on its own.</summary>
		public void Stop()
		{
			_stopped = true;
			Close();
		}

		private void Read()
		{
			byte[] buffer = new byte[8192];
			while (!_stopped)
			{
				TcpClient client = _client;
				int length = 0;
				try
				{
					if (client != null)
						length = client.GetStream().Read(buffer, 0, buffer.Length);
				}
				catch (IOException) { }
				catch (ObjectDisposedException) { }
				catch (InvalidOperationException) { }

				if (length > 0)
				{
					try
					{
						// Delegate exceptions are traced, so the thread keeps reading.
						_onData(buffer, length);
					}
					catch (Exception ex)
					{
						Trace.TraceError("Provider {0}: {1}", _name, ex);
					}
					continue;
				}
				// Stop closes the socket, which ends the blocked Read. This test then ends the
				// thread instead of reconnecting.
				if (_stopped)
					break;

				Close();
				if (!ReconnectionRequired)
					break;
				Raise(SocketDisconnected);
				do
				{
					// Sleeps before each try, so the first attempt comes one interval after the
					// drop.
					Thread.Sleep(Math.Max(1, ReconnectionTryFrequency) * 1000);
				}
				while (!_stopped && !TryConnect());
				if (!_stopped)
					Raise(SocketReconnected);
			}
		}

		private bool TryConnect()
		{
			TcpClient client = new TcpClient { NoDelay = true };
			try
			{
				client.Connect(_host, _port);
			}
			catch (SocketException)
			{
				client.Close();
				return false;
			}
			lock (_sync)
			{
				// Stop may have run during Connect. The new client is discarded so Stop is not
				// undone.
				if (_stopped)
				{
					client.Close();
					return false;
				}
				_client = client;
			}
			return true;
		}

		private void Close()
		{
			lock (_sync)
			{
				if (_client == null)
					return;
				try
				{
					// Shutdown ends a Read blocked on the reading thread.
					_client.Client.Shutdown(SocketShutdown.Both);
				}
				catch (SocketException) { }
				catch (ObjectDisposedException) { }
				_client.Close();
				_client = null;
			}
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
