// A tiny HTTP server on 127.0.0.1 for the server stand-ins: each request goes to a handler, one at a time.
using System;
using System.Net;
using System.Threading;

namespace StandInServers
{
	public sealed class HttpStandIn : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();

		public HttpStandIn(int port, Action<HttpListenerContext> handle)
		{
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(() =>
			{
				while (true)
				{
					HttpListenerContext context;
					try { context = listener.GetContext(); }
					catch (Exception) { return; } // closed
					try { handle(context); }
					catch (Exception e) { Console.Error.WriteLine(e); context.Response.StatusCode = 500; }
					finally { context.Response.Close(); }
				}
			}) { IsBackground = true }.Start();
		}

		public void Dispose() { listener.Close(); }
	}
}
