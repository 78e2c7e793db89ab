// Engine stand-in: Unity's WWW and WWWForm, real HTTP (GET, form POST) through HttpClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW : IDisposable {
		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool done;
		byte[] body = new byte[0];
		string failure;
		Dictionary<string, string> headers = new Dictionary<string, string>();

		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) {
			this.url = url;
			Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) });
		}
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) req.Content = new ByteArrayContent(postData);
			if (headers != null) foreach (KeyValuePair<string, string> h in headers) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
			Send(req);
		}

		void Send(HttpRequestMessage req) {
			// An empty or relative address fails as the engine's does: an error and no request.
			if (req.RequestUri == null || !req.RequestUri.IsAbsoluteUri) {
				failure = "<url> malformed";
				done = true;
				return;
			}
			if (req.RequestUri.IsFile) {
				try { body = System.IO.File.ReadAllBytes(req.RequestUri.LocalPath); } catch (Exception e) { failure = e.Message; }
				done = true;
				return;
			}
			Interlocked.Increment(ref PlayerLoop.pendingRequests);
			int generation = PlayerLoop.generation;
			Task.Run(async () => {
				try {
					using (HttpResponseMessage res = await client.SendAsync(req)) {
						body = await res.Content.ReadAsByteArrayAsync();
						foreach (var h in res.Headers.Concat(res.Content.Headers)) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						if (!res.IsSuccessStatusCode) failure = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				} catch (Exception e) {
					failure = e.InnerException != null ? e.InnerException.Message : e.Message;
				} finally {
					done = true;
					if (generation == PlayerLoop.generation) Interlocked.Decrement(ref PlayerLoop.pendingRequests);
				}
			});
		}

		public bool isDone { get { return done; } }
		/// <summary>
		/// Only 0 until the request ends and 1 after it; Unity's WWW reports the download's
		/// progress in between.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done ? body : new byte[0]; } }
		public string text { get { return done ? Encoding.UTF8.GetString(body) : string.Empty; } }
		public Dictionary<string, string> responseHeaders { get { return done ? headers : new Dictionary<string, string>(); } }
		public Texture2D texture {
			get {
				Texture2D t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				return t;
			}
		}
		public void Dispose() { }
	}
}
