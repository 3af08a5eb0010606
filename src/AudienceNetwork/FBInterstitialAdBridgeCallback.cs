using AudienceNetwork;

namespace AudienceNetwork
{
    /// <summary>
    /// Declares a parameterless void callback type for interstitial ad bridge events.
    /// </summary>
    public delegate void FBInterstitialAdBridgeCallback();
}
