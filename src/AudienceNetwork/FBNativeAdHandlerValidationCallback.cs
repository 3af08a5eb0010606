/*
 * Declares a void callback reporting a single success-or-failure boolean.
 */
namespace AudienceNetwork
{
    public delegate void FBNativeAdHandlerValidationCallback(bool success);
}
