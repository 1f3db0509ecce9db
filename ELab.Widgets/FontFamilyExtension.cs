/*
 * Maps the zh-cn name of each installed font family that has one to that family.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;

namespace ELab.Widgets
{
    public static class FontFamilyExtension
    {
        /// <summary>
        /// The installed font families that have a Chinese name, keyed by that name.
        /// </summary>
        public static IReadOnlyDictionary<string, FontFamily> GetChineseFontFamilies()
        {
            var zh = XmlLanguage.GetLanguage("zh-cn");
            var families = new Dictionary<string, FontFamily>();
            foreach (var family in Fonts.SystemFontFamilies.OrderBy(f => f.Source))
            {
                // Families are visited in Source order, so when two share a Chinese name the first
                // by Source keeps it; the ContainsKey check skips later ones instead of letting
                // Add throw.
                if (family.FamilyNames.TryGetValue(zh, out var name) && !families.ContainsKey(name))
                    families.Add(name, family);
            }
            return families;
        }
    }
}
