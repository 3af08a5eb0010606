// Stand-in for the BestHTTP SDK's HTTPResponse: only the members the game calls.
namespace BestHTTP
{
	/// <summary>
	/// The status code and body text of a finished request.
	/// </summary>
	public class HTTPResponse
	{
		public int StatusCode { get; private set; }
		public string DataAsText { get; private set; }

		public HTTPResponse(int statusCode, string dataAsText)
		{
			StatusCode = statusCode;
			DataAsText = dataAsText;
		}

		public override string ToString()
		{
			return "HTTPResponse " + StatusCode + ": " + DataAsText;
		}
	}
}
