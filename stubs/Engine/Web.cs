// Stand-in for UnityEngine: WWW (real HTTP via HttpClient, file:// reads), WWWForm, Ping (real ICMP echo; done only when a reply came).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>Requests in flight; the player loop waits for them so a reply costs one frame of game time.</summary>
	internal static class Web
	{
		static readonly List<Task> s_Pending = new List<Task>();
		internal static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		internal static void Track(Task t) { lock (s_Pending) s_Pending.Add(t); }
		internal static void WaitForPending(float seconds)
		{
			Task[] tasks;
			lock (s_Pending) { s_Pending.RemoveAll(t => t.IsCompleted); tasks = s_Pending.ToArray(); }
			if (tasks.Length == 0 || seconds <= 0f) return;
			try { Task.WaitAll(tasks, TimeSpan.FromSeconds(seconds)); } catch { }
		}
	}

	/// <summary>An HTTP request: GET, or POST when given a form or bytes; file:// URLs read the file.</summary>
	public sealed class WWW : IDisposable
	{
		readonly string m_Url;
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		Texture2D m_Texture;

		public WWW(string url) : this(url, (byte[])null, (Dictionary<string, string>)null) { }
		public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null) { }
		public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }
		public WWW(string url, byte[] postData, System.Collections.Hashtable headers) : this(url, postData, ToDict(headers)) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url ?? "";
			Task t = Task.Run(() => Run(postData, headers));
			Web.Track(t);
		}
		static Dictionary<string, string> ToDict(System.Collections.Hashtable h)
		{
			if (h == null) return null;
			Dictionary<string, string> d = new Dictionary<string, string>();
			foreach (System.Collections.DictionaryEntry e in h) d[e.Key.ToString()] = e.Value == null ? "" : e.Value.ToString();
			return d;
		}

		async Task Run(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = Uri.UnescapeDataString(m_Url.Substring(7));
					if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
					else m_Error = "Couldn't open file " + path;
					return;
				}
				using (HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_Url))
				{
					string contentType = "application/x-www-form-urlencoded";
					if (headers != null)
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
							else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					if (postData != null)
					{
						req.Content = new ByteArrayContent(postData);
						req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
					}
					using (HttpResponseMessage resp = await Web.Client.SendAsync(req).ConfigureAwait(false))
					{
						m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						Dictionary<string, string> rh = new Dictionary<string, string>();
						rh["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
						foreach (var h in resp.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (var h in resp.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						m_ResponseHeaders = rh;
						if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				Exception inner = e;
				while (inner.InnerException != null) inner = inner.InnerException;
				m_Error = inner.Message;
			}
			finally { m_Done = true; }
		}

		public string url { get { return m_Url; } }
		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Progress jumps from 0 to 1 when the request ends in this stub, unlike Unity's WWW, which
		/// reports download progress in between.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public float uploadProgress { get { return m_Done ? 1f : 0f; } }
		public int bytesDownloaded { get { return m_Done ? m_Bytes.Length : 0; } }
		/// <summary>Null on success; the HTTP status ("404 Not Found") or the failure message otherwise.</summary>
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return m_Done ? m_ResponseHeaders : new Dictionary<string, string>(); } }
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null) { m_Texture = new Texture2D(2, 2); m_Texture.name = m_Url; if (m_Done) m_Texture.LoadImage(m_Bytes); }
				return m_Texture;
			}
		}
		public Texture2D textureNonReadable { get { return texture; } }
		/// <summary>
		/// Each call returns a new empty clip, whatever was downloaded; Unity builds the clip from
		/// the downloaded audio data.
		/// </summary>
		public AudioClip audioClip { get { AudioClip c = new AudioClip(); c.name = m_Url; return c; } }
		public AudioClip GetAudioClip(bool threeD) { return audioClip; }
		public void LoadImageIntoTexture(Texture2D tex) { if (tex != null && m_Done) tex.LoadImage(m_Bytes); }
		/// <summary>
		/// Does nothing in this stub; Unity's Dispose stops a request still in progress and frees
		/// it.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }
		/// <summary>
		/// The encoding argument is ignored here and escaping always uses UTF-8; Unity escapes with
		/// the encoding it is given.
		/// </summary>
		public static string EscapeURL(string s, Encoding e) { return EscapeURL(s); }
		public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }
		public static string UnEscapeURL(string s, Encoding e) { return UnEscapeURL(s); }
	}

	/// <summary>Form fields posted as application/x-www-form-urlencoded.</summary>
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		public WWWForm() { m_Headers["Content-Type"] = "application/x-www-form-urlencoded"; }
		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, string value, Encoding e) { AddField(fieldName, value); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		/// <summary>
		/// Binary data becomes a Base64 text field of the url-encoded body here; Unity sends such a
		/// form as multipart/form-data with the raw bytes and the given file name and MIME type.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents) { AddField(fieldName, Convert.ToBase64String(contents ?? new byte[0])); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { AddBinaryData(fieldName, contents); }
		public Dictionary<string, string> headers { get { return m_Headers; } }
		/// <summary>The fields (for tests and the server stand-in).</summary>
		public IList<KeyValuePair<string, string>> fields { get { return m_Fields.AsReadOnly(); } }
		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in m_Fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	/// <summary>A real ICMP echo to the address (via System.Net.NetworkInformation.Ping); as in Unity, isDone stays false
	/// when no reply comes.</summary>
	public sealed class Ping
	{
		readonly string m_Ip;
		volatile bool m_Done;
		int m_Time = -1;
		public Ping(string address)
		{
			m_Ip = address;
			Task t = Task.Run(async () =>
			{
				try
				{
					using (System.Net.NetworkInformation.Ping p = new System.Net.NetworkInformation.Ping())
					{
						var reply = await p.SendPingAsync(address, 2000).ConfigureAwait(false);
						if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
						{
							m_Time = (int)reply.RoundtripTime;
							m_Done = true;
						}
					}
				}
				catch { m_Time = -1; }
			});
			Web.Track(t);
		}
		public bool isDone { get { return m_Done; } }
		/// <summary>Round trip in ms; -1 when it failed or is not done.</summary>
		public int time { get { return m_Done ? m_Time : -1; } }
		public string ip { get { return m_Ip; } }
		/// <summary>
		/// Empty in this stub; Unity's DestroyPing frees the ping's resources.
		/// </summary>
		public void DestroyPing() { }
	}
}
