// Stand-in for LitJson's JsonMapper and JsonData (written from the game's calls), handing on to System.Text.Json.
using System.Text.Json;

namespace LitJson
{
    /// <summary>
    /// Objects and arrays print as raw JSON here; LitJson prints a type name.
    /// </summary>
    public class JsonData
    {
        readonly JsonElement e;

        internal JsonData(JsonElement e) { this.e = e; }

        public JsonData this[string key] => new JsonData(e.GetProperty(key));
        public JsonData this[int index] => new JsonData(e[index]);

        // A scalar gives its plain value, as LitJson does.
        public override string ToString() => e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(string json) => new JsonData(JsonSerializer.Deserialize<JsonElement>(json));
    }
}
