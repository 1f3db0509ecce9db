/*
 * Three data-contract holders for lists of image URLs; the first also has a single ImageUrl
 * string. Each list sits behind a get-only property, so callers add to the returned list rather
 * than assigning a new one.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MeldaVex.DapperFramework.Entity
{
    [DataContract]
    public class RenrilioImage
    {
        [DataMember]
        public string ImageUrl { get; set; }

        [DataMember]
        public List<string> MoveImageUrl { get
            {
                // A null backing field, whether left by the initializer or by a deserializer that
                // skips constructors, is replaced with an empty list here. Readers therefore never
                // get null, and later reads return the same instance.
                if (_MoveImageUrl == null) { _MoveImageUrl = new System.Collections.Generic.List<string>(); }
                return _MoveImageUrl;
            } }
        private List<string> _MoveImageUrl = null;
    }

    [DataContract]
    public class RenrilioTrademarkImage
    {
        [DataMember]
        public List<string> TrademarkImageUrl { get
            {
                if (_TrademarkImageUrl == null) { _TrademarkImageUrl = new System.Collections.Generic.List<string>(); }
                return _TrademarkImageUrl;
            } }
        private List<string> _TrademarkImageUrl = null;
    }

    [DataContract]
    public class RenrilioBackgroundImage
    {
        [DataMember]
        public List<string> BackgroundImageUrl { get
            {
                if (_BackgroundImageUrl == null) { _BackgroundImageUrl = new System.Collections.Generic.List<string>(); }
                return _BackgroundImageUrl;
            } }
        private List<string> _BackgroundImageUrl = null;
    }
}
