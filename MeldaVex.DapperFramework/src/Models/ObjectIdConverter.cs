/*
 * Lets Newtonsoft.Json read and write LiteDB ObjectId values as plain JSON strings. WriteJson
 * emits the value's string form, and ReadJson rebuilds an ObjectId from that string.
 */
using System;
using Newtonsoft.Json;
using LiteDB;
using JsonReader = Newtonsoft.Json.JsonReader;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;
using JsonWriter = Newtonsoft.Json.JsonWriter;

namespace TalviRix.Client.Models
{
    public class ObjectIdConverter : JsonConverter
    {
        static readonly Type knowType = typeof(ObjectId);

        public override bool CanConvert(Type objectType)
        {
            // The match is on the exact type, and only ObjectId members use this converter.
            return objectType == knowType;
        }


        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null comes back as a null reference. Any other token is turned into text and
            // passed to the ObjectId string constructor, so it must be in the form that
            // constructor accepts.
            if (reader.Value == null)
                return null;
            return new ObjectId(reader.Value.ToString());
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
