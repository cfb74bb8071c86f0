// The JsonData members that the game's copy of LitJson has and the NuGet package lacks; the JSON
// work itself is the package's.
using System.Collections.Generic;
using System.Linq;

namespace LitJson
{
    public static class JsonDataExtensions
    {
        extension(JsonData data)
        {
            public IDictionary<string, JsonData> Inst_Object { get { return data.Keys.ToDictionary(k => k, k => data[k]); } }

            public bool Contains(string key) { return data.ContainsKey(key); }

            public bool ToBool() { return (bool)data; }

            // A JSON number may be read as an int, a long or a double.
            public int ToInt32()
            {
                if (data.IsLong) return (int)(long)data;
                if (data.IsDouble) return (int)(double)data;
                return (int)data;
            }

            public float ToFloat()
            {
                if (data.IsLong) return (long)data;
                if (data.IsDouble) return (float)(double)data;
                return (int)data;
            }
        }
    }
}
