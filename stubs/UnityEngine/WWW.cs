// Stand-in for UnityEngine's WWW and WWWForm (the engine is not rebuilt): only the members the game calls.
// The request runs with HttpClient on a background task; a coroutine waits on it as on any yield instruction.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient _client = new HttpClient();
		internal static int _inFlight;
		volatile bool _isDone;
		string _error;
		byte[] _bytes = new byte[0];

		// GET.
		public WWW(string url) { Start(() => _client.GetAsync(url)); }

		// POST of the form, URL-encoded.
		public WWW(string url, WWWForm form) { Start(() => _client.PostAsync(url, new FormUrlEncodedContent(form._fields))); }

		void Start(Func<Task<HttpResponseMessage>> send)
		{
			Interlocked.Increment(ref _inFlight);
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await send())
					{
						_bytes = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					_error = e.Message;
				}
				_isDone = true;
				Interlocked.Decrement(ref _inFlight);
			});
		}

		public bool isDone { get { return _isDone; } }
		// Null on success; the status or the failure's message otherwise.
		public string error { get { return _error; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(_bytes); } }
		public Texture2D texture
		{
			get { Texture2D t = new Texture2D(2, 2); t.LoadImage(_bytes); return t; }
		}
		public override bool keepWaiting { get { return !_isDone; } }
		// The engine frees the download's native buffers here; this one holds managed bytes only.
		public void Dispose() { }
	}
}
