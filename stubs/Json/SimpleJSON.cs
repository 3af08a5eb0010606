// Stand-in for SimpleJSON (SimpleJSON.JSONNode): only the members the game calls, over the
// Facebook.MiniJSON stand-in.
using System;
using System.Collections;
using System.Globalization;

namespace SimpleJSON
{
	/// <summary>
	/// One value of a parsed JSON text. A missing key, or text that is not JSON, gives an empty node
	/// (AsBool false, AsInt 0, string null).
	/// </summary>
	public class JSONNode
	{
		readonly object value;

		JSONNode(object value)
		{
			this.value = value;
		}

		public static JSONNode Parse(string aJSON)
		{
			return new JSONNode(Facebook.MiniJSON.Json.Deserialize(aJSON));
		}

		public JSONNode this[string aKey]
		{
			get
			{
				Hashtable table = value as Hashtable;
				return new JSONNode(table != null ? table[aKey] : null);
			}
		}

		public bool AsBool
		{
			get
			{
				if (value is bool)
					return (bool)value;
				bool b;
				return value is string && bool.TryParse((string)value, out b) && b;
			}
		}

		public int AsInt
		{
			get
			{
				if (value is long || value is double)
					return Convert.ToInt32(value, CultureInfo.InvariantCulture);
				int i;
				return value is string && int.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : 0;
			}
		}

		public static explicit operator string(JSONNode d)
		{
			if (d == null || d.value == null)
				return null;
			return Convert.ToString(d.value, CultureInfo.InvariantCulture);
		}
	}
}
