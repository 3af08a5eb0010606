// Stand-in for the MiniJSON extension methods (MiniJsonExtensions): only the members the game
// calls, over the Facebook.MiniJSON stand-in.
using System.Collections;
using Facebook.MiniJSON;

/// <summary>
/// Hashtable to and from JSON text; see Facebook.MiniJSON.Json for the value mapping.
/// </summary>
public static class MiniJsonExtensions
{
	/// <summary>
	/// Null when the text is not a JSON object.
	/// </summary>
	public static Hashtable hashtableFromJson(this string json)
	{
		return Json.Deserialize(json) as Hashtable;
	}

	public static string toJson(this IDictionary obj)
	{
		return Json.Serialize(obj);
	}
}
