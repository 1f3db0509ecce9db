using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TalviRix.Client.Common
{
    /// <summary>
    /// ini配置文件读写。Reads and writes "key=value" lines under "[section]" headers in managed
    /// code, so it behaves the same on Windows and under Mono. Section and key names compare
    /// without case; values are trimmed.
    /// </summary>
    public class ConfigIniHelper
    {
        /// <summary>
        /// 读取ini。Returns noText when the file, the section or the key is missing.
        /// </summary>
        public string ReadIniData(string section, string key, string noText, string iniFilePath)
        {
            if (!File.Exists(iniFilePath))
                return noText;
            var lines = File.ReadAllLines(iniFilePath, Encoding.UTF8);
            int index = FindKey(lines, section, key, out _);
            return index < 0 ? noText : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// 写入ini。Replaces the key's line, or adds the key at the end of its section, or adds the
        /// section at the end of the file; a missing file is created.
        /// </summary>
        public bool WriteIniData(string section, string key, string value, string iniFilePath)
        {
            try
            {
                var lines = new List<string>(File.Exists(iniFilePath) ? File.ReadAllLines(iniFilePath, Encoding.UTF8) : new string[0]);
                int index = FindKey(lines, section, key, out int sectionEnd);
                string line = key + "=" + value;
                if (index >= 0)
                    lines[index] = line;
                else if (sectionEnd >= 0)
                    lines.Insert(sectionEnd, line);
                else
                {
                    lines.Add("[" + section + "]");
                    lines.Add(line);
                }
                File.WriteAllLines(iniFilePath, lines, new UTF8Encoding(false));
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Index of the key's line, or -1. sectionEnd is the index just after the section's last
        /// non-empty line, or -1 when the section is missing.
        /// </summary>
        private static int FindKey(IList<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    inSection = string.Equals(text.Substring(1, text.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                        sectionEnd = i + 1;
                    continue;
                }
                if (!inSection || text.Length == 0 || text.StartsWith(";"))
                    continue;
                sectionEnd = i + 1;
                int eq = text.IndexOf('=');
                if (eq > 0 && string.Equals(text.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }
}
