/*
 * Reads and writes an ini file by loading every line, editing the list and writing all of it back.
 * No cache is kept, so each call sees the file as it is now. FindKey parses for both calls. The
 * lock keeps calls through one instance from interleaving, but does not hold out other instances
 * or processes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace OFD_Prisabex
{
    /// <summary>
    /// ini配置文件读写，"key=value" under "[section]" lines, in managed code.
    /// </summary>
    public class IniHelpBase
    {
        private readonly string _path;
        private readonly object _lock = new object();

        public IniHelpBase(string path)
        {
            _path = path;
        }

        /// <summary>
        /// 读取配置，不存在时为空字符串
        /// </summary>
        public string Read_ini(string key, string section)
        {
            lock (_lock)
            {
                List<string> lines = ReadLines();
                int index = FindKey(lines, key, section, out _);
                // The value is everything after the first '=', trimmed: "OC = a=b" gives "a=b".
                return index < 0 ? string.Empty : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
            }
        }

        /// <summary>
        /// 写入配置，已有的键被替换，缺少的节被追加
        /// </summary>
        public void Write_ini(string key, string value, string section)
        {
            lock (_lock)
            {
                List<string> lines = ReadLines();
                // sectionEnd matters only when the key is missing.
                int index = FindKey(lines, key, section, out int sectionEnd);
                if (index >= 0)
                {
                    // A replaced line loses any spaces or indentation it had.
                    lines[index] = key + "=" + value;
                }
                else if (sectionEnd >= 0)
                {
                    // The new key goes after the section's last non-empty line, so blank lines
                    // before the next header stay below it.
                    lines.Insert(sectionEnd, key + "=" + value);
                }
                else
                {
                    // With no file or no such section, the section is added at the end, and
                    // WriteAllLines creates the file.
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }
                // WriteAllLines with Encoding.UTF8 adds a byte-order mark, which the UTF-8 read in
                // ReadLines skips.
                File.WriteAllLines(_path, lines, Encoding.UTF8);
            }
        }

        private List<string> ReadLines()
        {
            return File.Exists(_path) ? File.ReadAllLines(_path, Encoding.UTF8).ToList() : new List<string>();
        }

        /// <summary>
        /// The key's line in the section, or -1; sectionEnd is where a new key of the section
        /// goes, or -1 when the section is missing.
        /// </summary>
        private static int FindKey(List<string> lines, string key, string section, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // A header after the matched section ends the search, so a key is looked for
                    // only in the first section with that name.
                    if (inSection)
                    {
                        return -1;
                    }
                    // Section names match ignoring case and spaces just inside the brackets: "[
                    // node ]" matches "Node".
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                    {
                        sectionEnd = i + 1;
                    }
                }
                else if (inSection)
                {
                    int equals = line.IndexOf('=');
                    // equals > 0 skips lines with no '=' or starting with one; keys also match
                    // ignoring case.
                    if (equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                    // Blank lines do not move sectionEnd.
                    if (line.Length > 0)
                    {
                        sectionEnd = i + 1;
                    }
                }
            }
            return -1;
        }
    }
}
