using AudienceNetwork;

namespace AudienceNetwork
{
    /// <summary>
    /// Declares an internal callback taking an int uniqueId and an error string.
    /// </summary>
    internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);
}
