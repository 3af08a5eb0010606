using System;
using BestHTTP;

namespace BestHTTP
{
    /// <summary>
    /// Delegate called just before a new redirection is done. This way the user can prepare the request such as set the timeout or remove the password from CREDENTIALS header.
    /// </summary>
    public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);
}
