/*
 * One HTTP request through the engine's WWW: the address is server + "/" + path, and args go as
 * form fields for Post or as the query string for Get and GetTexture. The request runs as a
 * coroutine of the host behaviour; when it ends, text, error and hash hold the answer and the
 * completion callback gets this object. error is null on success, as WWW reports it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Vellatix
{
	public class Web
	{
		private string _server;
		private string _path;
		private readonly Dictionary<string, string> _args = new Dictionary<string, string>();
		/// <summary>
		/// When set, a failed request only logs its error and the completion callback is not run.
		/// </summary>
		private bool _skipOnError;

		private string _text;
		private string _error;
		private Hash _hash;

		public Web()
		{
		}

		public Web(string server, string path)
		{
			_server = server;
			_path = path;
		}

		public string server { set { _server = value; } }
		public string path { set { _path = value; } }
		public Dictionary<string, string> args { get { return _args; } }
		public bool skipOnError { set { _skipOnError = value; } }

		public bool hasError { get { return !string.IsNullOrEmpty(_error); } }
		public string error { get { return _error; } }
		public string text { get { return _text; } }

		/// <summary>
		/// The answer text parsed once, on first use; an empty answer gives an empty hash.
		/// </summary>
		public Hash hash
		{
			get
			{
				if (_hash == null)
				{
					_hash = string.IsNullOrEmpty(_text) ? new Hash() : Hash.FromString(_text);
				}
				return _hash;
			}
		}

		public void Post(MonoBehaviour host, Action<Web> completed)
		{
			var form = new WWWForm();
			foreach (var pair in _args)
			{
				form.AddField(pair.Key, pair.Value ?? string.Empty);
			}
			host.StartCoroutine(C_Request(new WWW(GetUrl(), form), completed));
		}

		public void Get(MonoBehaviour host, Action<Web> completed)
		{
			host.StartCoroutine(C_Request(new WWW(GetUrlWithQuery()), completed));
		}

		/// <summary>
		/// Calls back with the downloaded texture, or null when the request failed.
		/// </summary>
		public void GetTexture(MonoBehaviour host, Action<Texture2D> completed)
		{
			host.StartCoroutine(C_GetTexture(new WWW(GetUrlWithQuery()), completed));
		}

		private IEnumerator C_Request(WWW www, Action<Web> completed)
		{
			while (!www.isDone)
			{
				yield return null;
			}

			_error = www.error;
			_text = www.text;
			_hash = null;

			if (hasError)
			{
				Debug.LogWarning("Web error " + GetUrl() + ": " + _error);
				if (_skipOnError)
				{
					yield break;
				}
			}

			if (completed != null)
			{
				completed(this);
			}
		}

		private IEnumerator C_GetTexture(WWW www, Action<Texture2D> completed)
		{
			while (!www.isDone)
			{
				yield return null;
			}

			_error = www.error;

			Texture2D texture = null;
			if (hasError)
			{
				Debug.LogWarning("Web error " + GetUrl() + ": " + _error);
				if (_skipOnError)
				{
					yield break;
				}
			}
			else
			{
				texture = www.texture;
			}

			if (completed != null)
			{
				completed(texture);
			}
		}

		private string GetUrl()
		{
			if (string.IsNullOrEmpty(_path))
			{
				return _server;
			}
			return _server.TrimEnd('/') + "/" + _path.TrimStart('/');
		}

		/// <summary>
		/// The path may already carry a query (the Graph avatar path does), so args are appended
		/// with '&amp;' then.
		/// </summary>
		private string GetUrlWithQuery()
		{
			var url = new StringBuilder(GetUrl());
			bool hasQuery = url.ToString().IndexOf('?') >= 0;
			foreach (var pair in _args)
			{
				url.Append(hasQuery ? '&' : '?');
				url.Append(Uri.EscapeDataString(pair.Key));
				url.Append('=');
				url.Append(Uri.EscapeDataString(pair.Value ?? string.Empty));
				hasQuery = true;
			}
			return url.ToString();
		}
	}
}
