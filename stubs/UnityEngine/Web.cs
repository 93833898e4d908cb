// Stands in for the Unity engine's WWW (and the UnityEngine.Networking namespace): the request is a
// real HTTP GET, done at once when the object is made, after EngineHost.MapUrl's prefix rewrites.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private readonly byte[] bytes;

		/// <summary>Null on success; else the status ("404 Not Found") or the failure's message.</summary>
		public string error { get; }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }

		/// <summary>The answer as an image of a PNG's size (its pixels are not decoded: blank), else the 8x8
		/// placeholder Unity gives for an answer that is no image.</summary>
		public Texture2D texture
		{
			get
			{
				bool png = bytes != null && bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
				return new Texture2D(png ? System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16)) : 8,
					png ? System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20)) : 8, TextureFormat.RGB24, false);
			}
		}

		public WWW(string url)
		{
			try
			{
				using (var response = client.GetAsync(EngineHost.MappedUrl(url)).GetAwaiter().GetResult())
				{
					bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException || e is UriFormatException)
			{
				error = e.Message;
			}
		}
	}
}

namespace UnityEngine.Networking
{
	/// <summary>Nothing of it is called; the type lets the game's `using UnityEngine.Networking` bind.</summary>
	public class UnityWebRequest { }
}
