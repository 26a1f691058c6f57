// Part of the stand-in for Unity: WWW and WWWForm over HttpClient (and file:// reads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Job = System.Threading.Tasks.Task;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();
		readonly string boundary = "----stand-in-" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { files.Add(Tuple.Create(fieldName, contents, fileName, mimeType)); }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\"" } }; }
		}

		public byte[] data
		{
			get
			{
				if (files.Count == 0) return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
				var ms = new MemoryStream();
				void W(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
				foreach (var f in fields) W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
				foreach (var f in files)
				{
					W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
					ms.Write(f.Item2, 0, f.Item2.Length);
					W("\r\n");
				}
				W("--" + boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	/// <summary>
	/// GET without post data, POST with it. Response header names are upper-cased (STATUS holds the status line);
	/// a status outside 2xx sets error to "CODE Reason". The engine's frame waits (a little) for pending requests.
	/// </summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		static readonly List<WWW> pending = new List<WWW>();
		volatile bool done;
		Job job;
		byte[] m_bytes = new byte[0];
		string m_error;
		Dictionary<string, string> m_headers = new Dictionary<string, string>();
		AssetBundle m_bundle;

		public bool isDone { get { return done; } }
		/// <summary>
		/// Jumps from 0 to 1 on completion, unlike Unity, which reports fractional progress while
		/// downloading.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? m_error : null; } }
		public byte[] bytes { get { return done ? m_bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
		public Dictionary<string, string> responseHeaders { get { return done ? m_headers : new Dictionary<string, string>(); } }
		public AssetBundle assetBundle { get { return m_bundle ?? (m_bundle = done && m_error == null ? AssetBundle.FromBytes(m_bytes) : null); } }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = Uri.UnescapeDataString(url.Substring(7));
				if (path.StartsWith("//")) path = path.Substring(1);
				try { m_bytes = File.ReadAllBytes(path); }
				catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { m_error = "Couldn't open file " + path; }
				done = true;
				return;
			}
			var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			string contentType = "application/x-www-form-urlencoded";
			if (headers != null)
				foreach (var h in headers)
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
					else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
			if (postData != null)
			{
				req.Content = new ByteArrayContent(postData);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
			}
			Job j = Job.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage res = await http.SendAsync(req))
					{
						m_bytes = await res.Content.ReadAsByteArrayAsync();
						var hs = new Dictionary<string, string> { { "STATUS", "HTTP/" + res.Version.ToString(2) + " " + (int)res.StatusCode + " " + res.ReasonPhrase } };
						foreach (var h in res.Headers.Concat(res.Content.Headers)) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						m_headers = hs;
						if (!res.IsSuccessStatusCode) m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
				catch (Exception e) { m_error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message; }
				finally { done = true; }
			});
			lock (pending) { job = j; pending.Add(this); }
		}

		/// <summary>Blocks at most maxSeconds of wall time for the pending requests.</summary>
		internal static void WaitPending(float maxSeconds)
		{
			Job[] jobs;
			lock (pending) { pending.RemoveAll(w => w.done); jobs = pending.Select(w => w.job).ToArray(); }
			if (jobs.Length > 0) Job.WaitAll(jobs, TimeSpan.FromSeconds(maxSeconds));
		}

		/// <summary>
		/// Does nothing here, so a pending request keeps running. Unity's Dispose aborts an
		/// in-progress request.
		/// </summary>
		public void Dispose() { }
	}
}
