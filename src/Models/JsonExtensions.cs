/*
 * Wraps Newtonsoft.Json so any object can be written as a JSON string and read back as a given
 * type, with null input giving that type's default.
 */
using Newtonsoft.Json;

namespace Force.Android.Models
{
    public static class JsonExtensions
    {
        public static string JsonSerializer(this object data)
        {
            return JsonConvert.SerializeObject(data);
        }

        /// <summary>
        /// A null string gives null.
        /// </summary>
        public static T JsonDeserialize<T>(this string json)
        {
            return json == null ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }
    }
}
