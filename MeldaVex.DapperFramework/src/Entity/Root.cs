/*
 * Response envelope: Root carries a status code and message, and Root<T> adds a typed Data
 * payload; JsonProperty sets the lowercase JSON names used by Json.NET.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace MeldaVex.DapperFramework.Entity
{
    [DataContract]
    public    class Root
    {
        [JsonProperty("statusCode")]
        [DataMember] 
        public string StatusCode { get; set; }
        [JsonProperty("statusMessage")]
        [DataMember] 
        public string StatusMessage { get; set; }
    }

    [DataContract]
    public    class Root<T> : Root
    {
        [JsonProperty("data")]
        [DataMember]
        public T Data { get; set; }
    }
}
