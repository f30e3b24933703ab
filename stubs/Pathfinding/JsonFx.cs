// Stand-in for the JsonFx copy bundled with A* (Pathfinding.Serialization.JsonFx, absent here): hands on to Newtonsoft.Json.
using System.Text;
using Newtonsoft.Json;

namespace Pathfinding.Serialization.JsonFx
{
    public class JsonWriter
    {
        private readonly StringBuilder _output;

        public JsonWriter(StringBuilder output)
        {
            _output = output;
        }

        public void Write(object value)
        {
            _output.Append(JsonConvert.SerializeObject(value));
        }
    }

    public static class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }
    }
}

namespace Pathfinding.JsonFx
{
    internal static class NamespacePlaceholder
    {
    }
}
