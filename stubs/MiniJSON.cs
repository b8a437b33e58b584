// Stand-in for the MiniJSON parser (MiniJSON.Json), written for this project's callers only: hands on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Objects give Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, integers long,
        /// other numbers double; empty or invalid text gives null.</summary>
        public static object Deserialize(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) { return null; }
            try
            {
                using (var doc = JsonDocument.Parse(json)) { return Convert(doc.RootElement); }
            }
            catch (JsonException) { return null; }
        }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) { dict[p.Name] = Convert(p.Value); }
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in e.EnumerateArray()) { list.Add(Convert(item)); }
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out var l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
