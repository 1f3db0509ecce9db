/*
 * Converts between the server template model (TemplateElementBase with its ElementLocation
 * entries) and the client TemplateInfo with its MaterialInfo list. Id, name, meeting id and
 * background image map one to one in both directions. Each element becomes a text or image
 * material by its type. The same int field, Text, carries a text element's font size.
 */
using TalviRix.Client.Models;
using MeldaVex.DapperFramework.Entity;
using MeldaVex.DapperFramework.Models.Template;
using System;
using System.Linq;

namespace TalviRix.Client.Extensions
{
    public static class HttpModelExtension
    {
        public static TemplateInfo ToTemplateInfo(this TemplateElementBase template)
        {
            var templateInfo = new TemplateInfo
            {
                Id = template.TemplateId,
                Name = template.TemplateName,
                MeetId = template.MeetId,
                BackgroundImage = template.ImageUrl,
            };
            // Each element maps to exactly one material; an element type other than 文字 or 图片
            // throws NotSupportedException and aborts the whole conversion.
            foreach (var item in template.ElementLocation)
            {
                MaterialInfo m = item.ElementType switch
                {
                    EnumMaterial.文字 => new TextMaterialInfo { FontSize = item.Text },
                    EnumMaterial.图片 => new ImageMaterialInfo(),
                    _ => throw new NotSupportedException($"无法识别的素材类型 {nameof(EnumMaterial)} = {item.ElementType}"),
                };
                m.Id = item.ElementId;
                m.Name = item.ElementName;
                m.X = item.OffsetX;
                m.Y = item.OffsetY;
                m.Width = item.Width;
                m.Height = item.Height;

                templateInfo.Materials.Add(m);
            }
            return templateInfo;
        }

        public static TemplateElementBase ToTemplateElementBase(this TemplateInfo template)
        {
            var response = new TemplateElementBase
            {
                TemplateId = template.Id,
                TemplateName = template.Name,
                MeetId = template.MeetId,
                ImageUrl = template.BackgroundImage,
                ElementLocation = template.Materials.Select(dd => new ElementLocation
                {
                    ElementId = dd.Id,
                    ElementName = dd.Name,
                    ElementType = dd is TextMaterialInfo ? EnumMaterial.文字 : EnumMaterial.图片,
                    Text = (dd is TextMaterialInfo tt ? (int)tt.FontSize : 16),
                    OffsetX = (int)dd.X,
                    OffsetY = (int)dd.Y,
                    Width = dd.Width,
                    Height = dd.Height,
                }).ToArray(),
            };

            return response;
        }
    }
}
