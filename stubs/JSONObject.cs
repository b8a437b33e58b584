// Stand-in for the JSONObject parser class, written for this project's callers only: a node read with System.Text.Json.
using System.Text.Json;

public class JSONObject
{
    readonly JsonElement m_Element;

    /// <summary>The string value of a string node; the raw JSON text of any other node; null when the text was not JSON.</summary>
    public string str;

    /// <summary>Empty or invalid text does not throw: it gives a node with no fields.</summary>
    public JSONObject(string str)
    {
        if (string.IsNullOrWhiteSpace(str)) { return; }
        try
        {
            using (var doc = JsonDocument.Parse(str)) { m_Element = doc.RootElement.Clone(); }
        }
        catch (JsonException) { return; }
        this.str = Text(m_Element);
    }

    JSONObject(JsonElement element) { m_Element = element; str = Text(element); }

    static string Text(JsonElement e) { return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText(); }

    /// <summary>The member of an object node, or null.</summary>
    public JSONObject GetField(string name)
    {
        return m_Element.ValueKind == JsonValueKind.Object && m_Element.TryGetProperty(name, out var value) ? new JSONObject(value) : null;
    }
}
