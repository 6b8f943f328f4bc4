// Stands in for the MiniJson reader: Deserialize hands on to System.Text.Json and answers
// Dictionary<string, object>, List<object>, string, long, double, bool or null.
using System.Collections.Generic;
using System.Text.Json;

/// <summary>
/// Copies a System.Text.Json parse tree into plain collections and scalars; text that does not
/// parse gives null instead of an exception.
/// </summary>
public static class MiniJson
{
    public static object Deserialize(string json)
    {
        if (json == null) return null;
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    static object Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var dic = new Dictionary<string, object>();
                foreach (JsonProperty p in e.EnumerateObject()) dic[p.Name] = Read(p.Value);
                return dic;
            case JsonValueKind.Array:
                var list = new List<object>();
                foreach (JsonElement x in e.EnumerateArray()) list.Add(Read(x));
                return list;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }
}
