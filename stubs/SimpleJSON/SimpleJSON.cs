// Stand-in for the SimpleJSON library: JSON.Parse and JSONNode, parsed by System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        // Empty input gives null, as the library does; malformed input throws.
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            using (JsonDocument doc = JsonDocument.Parse(text))
            {
                return new JSONNode(doc.RootElement.Clone());
            }
        }
    }

    public class JSONNode
    {
        readonly JsonElement element;

        internal JSONNode(JsonElement element) { this.element = element; }

        // A missing key, a bad index or a node that is not an object/array gives null.
        public JSONNode this[string key]
        {
            get
            {
                JsonElement child;
                if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out child))
                    return new JSONNode(child);
                return null;
            }
        }

        public JSONNode this[int index]
        {
            get
            {
                if (element.ValueKind == JsonValueKind.Array && index >= 0 && index < element.GetArrayLength())
                    return new JSONNode(element[index]);
                return null;
            }
        }

        // The items of an array or the values of an object.
        public IEnumerable<JSONNode> Childs
        {
            get
            {
                if (element.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement e in element.EnumerateArray()) yield return new JSONNode(e);
                else if (element.ValueKind == JsonValueKind.Object)
                    foreach (JsonProperty p in element.EnumerateObject()) yield return new JSONNode(p.Value);
            }
        }

        // A string's text without quotes; any other value as its JSON text.
        public string Value
        {
            get { return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText(); }
        }

        public int AsInt
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
        }

        public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }

        // JSON text: a string value keeps its quotes.
        public override string ToString() { return element.GetRawText(); }
    }
}
