// Stand-in for the Unity engine API (only the members the game calls): WWW, a GET in the background.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>Fetches a URL in the background (HttpClient, which honours http_proxy); poll isDone or yield it.</summary>
	public class WWW
	{
		static readonly HttpClient s_Client = new HttpClient();

		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url)
		{
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await s_Client.GetAsync(url))
					{
						m_Bytes = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e) { m_Error = e.GetBaseException().Message; }
				finally { m_Done = true; }
			});
		}

		public bool isDone { get { return m_Done; } }

		/// <summary>Lets the fetched data go.</summary>
		public void Dispose() { m_Bytes = new byte[0]; }

		public string error { get { return m_Done ? m_Error : null; } }

		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				if (m_Done) t.LoadImage(m_Bytes);
				return t;
			}
		}
	}
}
