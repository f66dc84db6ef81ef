// Stand-in for SimpleJSON (JSON plugin): written from the game's calls. The game builds JSONClass/JSONArray trees
// from strings and writes them with ToString() (analytics, explore results), and reads JSON.Parse(text)["key"]
// through a (string) cast (DynamicMapBuilder). Values are kept as strings, as the callers use them.
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string key] { get { return null; } set { } }

        public virtual void Add(JSONNode item) { }

        public static implicit operator JSONNode(string s) => s is null ? null : new JSONData(s);

        /// <summary>
        /// Any node that is not a string value casts to null here. SimpleJSON instead returns the
        /// node's Value, which is an empty string for an object or an array.
        /// </summary>
        public static implicit operator string(JSONNode node) => (node as JSONData)?.Text;

        internal static string Quote(string s) => JsonSerializer.Serialize(s, QuoteOptions);

        static readonly JsonSerializerOptions QuoteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    }

    class JSONData : JSONNode
    {
        internal readonly string Text;

        public JSONData(string text) { Text = text; }

        public override string ToString() => Quote(Text);
    }

    public class JSONClass : JSONNode
    {
        readonly OrderedDictionary<string, JSONNode> items = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get { return items.TryGetValue(key, out var node) ? node : null; }
            set { items[key] = value; }
        }

        public override string ToString() =>
            "{" + string.Join(",", items.Select(p => Quote(p.Key) + ":" + Write(p.Value))) + "}";

        internal static string Write(JSONNode node) => node is null ? "null" : node.ToString();
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> items = new List<JSONNode>();

        public override void Add(JSONNode item) { items.Add(item); }

        public override string ToString() => "[" + string.Join(",", items.Select(JSONClass.Write)) + "]";
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            using (var doc = JsonDocument.Parse(text)) return From(doc.RootElement);
        }

        static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONClass();
                    foreach (var p in e.EnumerateObject()) obj[p.Name] = From(p.Value);
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (var item in e.EnumerateArray()) arr.Add(From(item));
                    return arr;
                case JsonValueKind.String:
                    return new JSONData(e.GetString());
                case JsonValueKind.Null:
                    return null;
                default:
                    return new JSONData(e.GetRawText());
            }
        }
    }
}
