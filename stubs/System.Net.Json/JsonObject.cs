// Stand-in for the System.Net.Json library, which no package registry serves: a JSON value (object,
// array, string, number) handing on to System.Text.Json.Nodes, with only the members that
// MHJsonParser and MHFileManager call.
using System.Text.Json.Nodes;

namespace System.Net.Json
{
    public class JsonObject
    {
        private readonly JsonNode node;

        private JsonObject(JsonNode node) => this.node = node;
        public JsonObject(string value) : this(JsonValue.Create(value)) { }
        public JsonObject(int value) : this(JsonValue.Create(value)) { }

        public static JsonObject Parse(string text) => new JsonObject(JsonNode.Parse(text));

        /// <summary>The number of elements of an array.</summary>
        public int Count => node.AsArray().Count;

        /// <summary>A member of an object, null when it is missing.</summary>
        public JsonObject this[string key]
        {
            get => Wrap(node[key]);
            set => node[key] = value.node;
        }

        public JsonObject this[int index]
        {
            get => Wrap(node[index]);
            set => node[index] = value.node;
        }

        /// <summary>A string's text, a number's digits, or an object's or array's JSON.</summary>
        public override string ToString() => node.ToString();

        private static JsonObject Wrap(JsonNode child) => child == null ? null : new JsonObject(child);
    }
}
