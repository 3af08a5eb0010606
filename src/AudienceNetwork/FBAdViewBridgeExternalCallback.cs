using AudienceNetwork;

namespace AudienceNetwork
{
    /// <summary>
    /// Declares an internal void callback that receives only an int uniqueId.
    /// </summary>
    internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
}
