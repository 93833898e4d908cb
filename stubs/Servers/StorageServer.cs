// Stands in for the storage host ("https://storage.example/") that the game downloads files from: serves the
// files of a folder, e.g. <folder>/cp/balancing.json for /cp/balancing.json; 404 for anything else.
using System;
using System.IO;

namespace StandInServers
{
	public static class StorageServer
	{
		public static HttpStandIn Start(int port, string folder)
		{
			return new HttpStandIn(port, context =>
			{
				var path = Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
				if (!File.Exists(path))
				{
					context.Response.StatusCode = 404;
					return;
				}
				var body = File.ReadAllBytes(path);
				context.Response.ContentType = "application/json";
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
			});
		}
	}
}
