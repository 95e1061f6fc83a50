// Stand-in for the SimpleJson library (not SimpleJson): parsing is handed on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJson
{
    /// <summary>
    /// A JSON object that keeps its members in the order they were read or set, so that members
    /// can also be read by position.
    /// </summary>
    public class JsonObject
    {
        private readonly List<KeyValuePair<string, object>> members = new List<KeyValuePair<string, object>>();

        public object this[int index]
        {
            get { return members[index].Value; }
        }

        public object this[string key]
        {
            get
            {
                int i = IndexOf(key);
                if (i < 0)
                {
                    throw new KeyNotFoundException(key);
                }
                return members[i].Value;
            }
            set
            {
                int i = IndexOf(key);
                if (i < 0)
                {
                    members.Add(new KeyValuePair<string, object>(key, value));
                }
                else
                {
                    members[i] = new KeyValuePair<string, object>(key, value);
                }
            }
        }

        private int IndexOf(string key)
        {
            return members.FindIndex(m => m.Key == key);
        }

        public bool ContainsKey(string key)
        {
            return IndexOf(key) >= 0;
        }
    }

    public static class SimpleJson
    {
        /// <summary>
        /// Objects become JsonObject, arrays List&lt;object&gt;, numbers long or double.
        /// </summary>
        public static object DeserializeObject(string json)
        {
            // Malformed text throws System.Text.Json's JsonException here, while the SimpleJson
            // library throws a SerializationException.
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return Convert(doc.RootElement);
            }
        }

        public static T DeserializeObject<T>(string json)
        {
            // This only casts the parsed value, so T must be the type that was produced; the
            // library instead maps the JSON onto T through its serializer strategy.
            return (T)DeserializeObject(json);
        }

        private static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj[p.Name] = Convert(p.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(Convert(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l))
                    {
                        return l;
                    }
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
