// Stand-in for the SimpleJSON library: a thin reading view over Newtonsoft.Json tokens. A missing
// key or index gives an empty node (Value "", an empty AsArray).
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None };
            return new JSONNode(JToken.ReadFrom(reader));
        }
    }

    public class JSONNode
    {
        internal readonly JToken token;

        internal JSONNode(JToken token) { this.token = token; }

        public JSONNode this[string aKey] { get { return new JSONNode((token as JObject)?[aKey]); } }

        public JSONNode this[int aIndex]
        {
            get { return new JSONNode(token is JArray a && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null); }
        }

        public string Value
        {
            get
            {
                if (token == null) return "";
                // An object or array gives its compact JSON text here, where SimpleJSON gives an
                // empty string for them.
                return token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
            }
        }

        public JSONArray AsArray { get { return new JSONArray(token as JArray); } }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JArray array) : base(array) { }

        public int Count { get { return (token as JArray)?.Count ?? 0; } }
    }
}
