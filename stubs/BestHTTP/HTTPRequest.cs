// Stand-in for the BestHTTP SDK's HTTPRequest: only the members the game calls.
using System;
using System.Net.Http;
using UnityEngine;

namespace BestHTTP
{
	/// <summary>
	/// A GET request done with HttpClient (which honours the http_proxy/no_proxy settings); the
	/// callback runs on the main thread with the response, or with null and Exception set on failure.
	/// </summary>
	public class HTTPRequest
	{
		static readonly HttpClient client = new HttpClient();

		readonly Uri uri;
		readonly OnRequestFinishedDelegate callback;

		public Exception Exception { get; private set; }

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
		{
			this.uri = uri;
			this.callback = callback;
		}

		public void Send()
		{
			client.GetAsync(uri).ContinueWith(t => {
				HTTPResponse response = null;
				if (t.IsFaulted || t.IsCanceled)
				{
					Exception = t.Exception != null ? t.Exception.GetBaseException() : new TimeoutException("Request to " + uri + " cancelled");
				}
				else
				{
					try
					{
						string text = t.Result.Content.ReadAsStringAsync().GetAwaiter().GetResult();
						response = new HTTPResponse((int)t.Result.StatusCode, text);
					}
					catch (Exception ex)
					{
						Exception = ex;
					}
				}
				Host.Post(() => {
					if (callback != null)
						callback(this, response);
				});
			});
		}
	}
}
