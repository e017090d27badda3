// Stands in for the JsonFx JSON library (and the copy of it bundled under
// Pathfinding.Serialization.JsonFx); reading hands on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace Pathfinding.Serialization.JsonFx
{
    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }
    }
}

// Only named in using lines of src; nothing is used from these two.
namespace JsonFx.Json
{
    public class JsonReader
    {
    }
}

namespace JsonFx.Serialization
{
    public static class ObjectExtensions
    {
    }
}
