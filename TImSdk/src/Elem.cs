/*
 * Maps the message elements that the SDK exchanges as JSON onto a small class hierarchy. The base
 * Elem carries elem_type, and each subclass adds the keys of one element kind. When reading,
 * ElemConverter looks at elem_type first and picks the subclass that Newtonsoft then fills, so a
 * Message's element list holds the right types.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TImSdk
{
    /// <summary>
    /// 消息元素
    /// </summary>
    public class Elem
    {
        /// <summary>
        /// Serialized under elem_type, the same key that ElemConverter reads to choose the
        /// subclass.
        /// </summary>
        [JsonProperty("elem_type")]
        public TIMElemType Elem_Type { get; set; }
    }

    public class TextElem : Elem
    {
        [JsonProperty("text_elem_content")]
        public string Text_Elem_Content { get; set; }
    }

    public class ImageElem : Elem
    {
        [JsonProperty("image_elem_orig_path")]
        public string Image_Elem_Orig_Path { get; set; }

        [JsonProperty("image_elem_level")]
        public TIMImageLevel Image_Elem_Level { get; set; }

        /// <summary>
        /// Kept as a plain int rather than an enum, so any format code in the JSON passes through
        /// unchecked.
        /// </summary>
        [JsonProperty("image_elem_format")]
        public int Image_Elem_Format { get; set; }

        [JsonProperty("image_elem_thumb_url")]
        public string Image_Elem_Thumb_Url { get; set; }
    }

    public class SoundElem : Elem
    {
        [JsonProperty("sound_elem_file_path")]
        public string Sound_Elem_File_Path { get; set; }
    }

    public class VideoElem : Elem
    {
        [JsonProperty("video_elem_video_type")]
        public string Video_Elem_Video_Type { get; set; }

        [JsonProperty("video_elem_video_size")]
        public int Video_Elem_Video_Size { get; set; }

        [JsonProperty("video_elem_video_duration")]
        public int Video_Elem_Video_Duration { get; set; }

        [JsonProperty("video_elem_video_path")]
        public string Video_Elem_Video_Path { get; set; }

        [JsonProperty("video_elem_image_type")]
        public string Video_Elem_Image_Type { get; set; }

        [JsonProperty("video_elem_image_size")]
        public int Video_Elem_Image_Size { get; set; }

        [JsonProperty("video_elem_image_width")]
        public int Video_Elem_Image_Width { get; set; }

        [JsonProperty("video_elem_image_height")]
        public int Video_Elem_Image_Height { get; set; }

        [JsonProperty("video_elem_image_path")]
        public string Video_Elem_Image_Path { get; set; }
    }

    /// <summary>
    /// 群组系统消息元素
    /// </summary>
    public class GroupReportElem : Elem
    {
        [JsonProperty("group_report_elem_user_data")]
        public string Group_Report_Elem_User_Data { get; set; }
    }

    /// <summary>
    /// 图片质量级别
    /// </summary>
    public enum TIMImageLevel
    {
        /// <summary>
        /// The numbers are explicit because Newtonsoft reads and writes enums as their integer
        /// values by default, so they must match the integers in the JSON.
        /// </summary>
        kTIMImageLevel_Orig = 0,
        kTIMImageLevel_Compression = 1,
        kTIMImageLevel_HD = 2
    }

    /// <summary>
    /// Picks the Elem subclass from elem_type; other kinds stay plain Elem.
    /// </summary>
    public class ElemConverter : JsonCreationConverter<Elem>
    {
        protected override Elem Create(Type objectType, JObject jObject)
        {
            // The key is found without regard to case and cast through int, so a numeric value
            // picks the enum member; a missing elem_type gives a null token, which the cast
            // rejects with an exception instead of reaching the default branch.
            switch ((TIMElemType)(int)jObject.GetValue("elem_type", StringComparison.OrdinalIgnoreCase))
            {
                case TIMElemType.kTIMElem_Text: return new TextElem();
                case TIMElemType.kTIMElem_Image: return new ImageElem();
                case TIMElemType.kTIMElem_Sound: return new SoundElem();
                case TIMElemType.kTIMElem_Video: return new VideoElem();
                case TIMElemType.kTIMElem_GroupReport: return new GroupReportElem();
                // Kinds not listed still deserialize, but only elem_type survives; their other
                // keys have no matching property and are ignored.
                default: return new Elem();
            }
        }
    }
}
