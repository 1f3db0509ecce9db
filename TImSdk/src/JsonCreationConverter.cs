/*
 * Base class for Json.NET converters where a subclass picks which object to create from the raw
 * JSON, and the normal serializer then fills its members; it only reads, because CanWrite is
 * false.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TImSdk
{
    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        protected abstract T Create(Type objectType, JObject jObject);
        public override bool CanWrite
        {
            get { return false; }
        }
        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null returns null without calling Create.
            if (reader.TokenType == JsonToken.Null)
                return null;

            JObject jObject = JObject.Load(reader);
            var target = Create(objectType, jObject);
            // Load used up the original reader, so the members are filled from a fresh reader over
            // the loaded object, into whatever instance Create returned.
            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }
    }
}
