/*
 * Declares a void callback type that receives an ad view error string.
 */
using AudienceNetwork;

namespace AudienceNetwork
{
    public delegate void FBAdViewBridgeErrorCallback(string error);
}
