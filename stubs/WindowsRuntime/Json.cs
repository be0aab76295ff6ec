// Stand-in for the Windows Runtime's Windows.Data.Json, which exists only on Windows: the
// members that MyList calls, handing on to Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Windows.Data.Json
{
    public sealed class JsonValue
    {
        private readonly JToken _token;

        internal JsonValue(JToken token)
        {
            _token = token;
        }

        public static JsonValue Parse(string input)
        {
            return new JsonValue(JToken.Parse(input));
        }

        public JsonObject GetObject()
        {
            return new JsonObject((JObject)_token);
        }

        // The JSON text of the value, as on Windows
        public override string ToString()
        {
            return _token.ToString(Formatting.None);
        }
    }

    public sealed class JsonObject
    {
        private readonly JObject _object;

        internal JsonObject(JObject jsonObject)
        {
            _object = jsonObject;
        }

        public bool ContainsKey(string key)
        {
            return _object.ContainsKey(key);
        }

        public JsonObject GetNamedObject(string name)
        {
            // A missing name gives a wrapper around null here, so the error comes at the next call
            // on it; Windows.Data.Json throws at GetNamedObject itself.
            return new JsonObject((JObject)_object[name]);
        }

        public JsonArray GetNamedArray(string name)
        {
            return new JsonArray((JArray)_object[name]);
        }

        public JsonValue GetNamedValue(string name)
        {
            return new JsonValue(_object[name]);
        }
    }

    public sealed class JsonArray
    {
        private readonly JArray _array;

        internal JsonArray(JArray jsonArray)
        {
            _array = jsonArray;
        }

        public JsonObject GetObjectAt(uint index)
        {
            return new JsonObject((JObject)_array[(int)index]);
        }
    }
}
