/// <summary>
/// The platforms the house ad's server knows; the name goes in the redirect request.
/// </summary>
public enum AdPlatform
{
	Android
}
