using System;
using BestHTTP;

namespace BestHTTP
{
    /// <summary>
    /// Delegate function that is called when a request is finished. 
    /// </summary>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
}
