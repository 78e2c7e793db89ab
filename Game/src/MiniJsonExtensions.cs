/*
 * Wraps MiniJSON encoding and decoding as extension methods on Hashtable, string dictionaries and
 * JSON strings. The decoders use "as", so they return null when the top-level JSON value is not
 * the requested array or object.
 */
using System.Collections;
using System.Collections.Generic;

public static class MiniJsonExtensions {
    public static string toJson(this Hashtable obj) {
        return MiniJSON.jsonEncode(obj);
    }

    public static string toJson(this Dictionary<string, string> obj) {
        return MiniJSON.jsonEncode(obj);
    }

    public static ArrayList arrayListFromJson(this string json) {
        return MiniJSON.jsonDecode(json) as ArrayList;
    }

    public static Hashtable hashtableFromJson(this string json) {
        return MiniJSON.jsonDecode(json) as Hashtable;
    }
}
