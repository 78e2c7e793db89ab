// Stand-in for the MiniJSON class (global namespace) that MiniJsonExtensions.cs wraps: objects decode to
// Hashtable, arrays to ArrayList, numbers to double; the JSON work itself is done by System.Text.Json.
using System;
using System.Collections;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

public class MiniJSON
{
	/// <summary>The JSON text of a Hashtable/IDictionary, ArrayList/IList, string, number, bool or null; null when it fails.</summary>
	public static string jsonEncode(object json)
	{
		try
		{
			MemoryStream stream = new MemoryStream();
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(writer, json);
			return System.Text.Encoding.UTF8.GetString(stream.ToArray());
		}
		catch (Exception) { return null; }
	}

	/// <summary>Hashtable, ArrayList, string, double, bool or null for the JSON text; null when it does not parse.</summary>
	public static object jsonDecode(string json)
	{
		if (json == null) return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
		}
		catch (JsonException) { return null; }
	}

	static void Write(Utf8JsonWriter w, object v)
	{
		if (v == null) w.WriteNullValue();
		else if (v is string || v is char) w.WriteStringValue(v.ToString());
		else if (v is bool) w.WriteBooleanValue((bool)v);
		else if (v is float) w.WriteNumberValue((float)v);
		else if (v is double) w.WriteNumberValue((double)v);
		else if (v is decimal) w.WriteNumberValue((decimal)v);
		else if (v is ulong) w.WriteNumberValue((ulong)v);
		else if (v is IConvertible && v.GetType().IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
		else if (v is IDictionary)
		{
			w.WriteStartObject();
			foreach (DictionaryEntry e in (IDictionary)v) { w.WritePropertyName(e.Key.ToString()); Write(w, e.Value); }
			w.WriteEndObject();
		}
		else if (v is IEnumerable)
		{
			w.WriteStartArray();
			foreach (object o in (IEnumerable)v) Write(w, o);
			w.WriteEndArray();
		}
		else w.WriteStringValue(v.ToString());
	}

	static object Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Read(p.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
