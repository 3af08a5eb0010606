// Stand-in for the App42 (ShepHertz) SDK's storage types: only the members the game names.
namespace com.shephertz.app42.paas.sdk.csharp.storage
{
	/// <summary>
	/// The game only names JSONDocument in a callback's signature.
	/// </summary>
	public class Storage
	{
		public class JSONDocument
		{
		}
	}
}
