using System;
using BestHTTP;

namespace BestHTTP
{
    /// <summary>
    /// Delegate function used to report download progress on the given request.
    /// </summary>
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);
}
