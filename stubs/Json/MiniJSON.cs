// Stand-in for Facebook's MiniJSON (Facebook.MiniJSON.Json): only the members the game calls, over
// System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	/// <summary>
	/// JSON text to and from plain objects: objects are Hashtable, arrays ArrayList, whole numbers
	/// long, other numbers double, true/false bool; enums are written as their numbers.
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// Null when the text is not JSON.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return FromElement(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			MemoryStream stream = new MemoryStream();
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(writer, obj);
			return System.Text.Encoding.UTF8.GetString(stream.ToArray());
		}

		static object FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					// Objects become Hashtable in this stub, while Facebook's MiniJSON returns
					// Dictionary<string, object>, and List<object> for arrays.
					Hashtable table = new Hashtable();
					foreach (JsonProperty p in e.EnumerateObject())
						table[p.Name] = FromElement(p.Value);
					return table;
				case JsonValueKind.Array:
					ArrayList list = new ArrayList();
					foreach (JsonElement item in e.EnumerateArray())
						list.Add(FromElement(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					if (e.TryGetInt64(out l))
						return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			// Enums are written as numbers here, while MiniJSON writes their names; any
			// IEnumerable becomes an array, where MiniJSON takes only IList.
			if (value == null)
				w.WriteNullValue();
			else if (value is string || value is char)
				w.WriteStringValue(value.ToString());
			else if (value is bool)
				w.WriteBooleanValue((bool)value);
			else if (value is Enum)
				w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			else if (value is float)
				w.WriteNumberValue((float)value);
			else if (value is double)
				w.WriteNumberValue((double)value);
			else if (value is decimal)
				w.WriteNumberValue((decimal)value);
			else if (value is ulong)
				w.WriteNumberValue((ulong)value);
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
				w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			else if (value is IDictionary)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					w.WritePropertyName(entry.Key.ToString());
					Write(w, entry.Value);
				}
				w.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				w.WriteStartArray();
				foreach (object item in (IEnumerable)value)
					Write(w, item);
				w.WriteEndArray();
			}
			else
				w.WriteStringValue(value.ToString());
		}
	}
}
