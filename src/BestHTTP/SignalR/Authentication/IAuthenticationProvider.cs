namespace BestHTTP.SignalR.Authentication
{
    /// <summary>
    /// Reports its result only through the two events below, not through return values.
    /// </summary>
    public interface IAuthenticationProvider
    {
        /// <summary>
        /// Both events pass the provider back, and only failure also passes a reason string.
        /// </summary>
        event OnAuthenticationSuccededDelegate OnAuthenticationSucceded;
        event OnAuthenticationFailedDelegate OnAuthenticationFailed;

        /// <summary>
        /// Must be true if authentication must be intiated before the real connect request.
        /// </summary>
        bool IsPreAuthRequired { get; }

        /// <summary>
        /// This function will be called before the pre-auth request proccess gets started. This way the provider can do any modification on it if needed.
        /// </summary>
        void StartAuthentication();

        /// <summary>
        /// This function will be called when an actual signalR request is being made. The provider can alter the request's properties to add cookies, headers or any other modifications to use the established authentication.
        /// </summary>
        void PrepareRequest(HTTPRequest request, RequestTypes type);
    }
}
