using System;
using BestHTTP;

namespace BestHTTP
{
    /// <summary>
    /// Delegate function used to report upload progress on the given request.
    /// </summary>
    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);
}
