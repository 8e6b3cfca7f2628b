/*
 * Keeps an INI file's settings in memory; the constructor loads them once, and only SaveSettings
 * writes them back. Sections map case-insensitively to ordered key/value lists, while _sections
 * remembers the order in which sections first appeared so that saving keeps it. The constructor
 * feeds every parsed line through AddSetting, the same path callers use. A key repeated in the
 * file therefore keeps its last value. Comment lines are dropped on load and are not written back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace JSD100MALib
{
    /// <summary>
    /// Reads and writes INI files ([Section] then Key = Value lines). A missing file, section or
    /// key reads as null, and as 0 from the number getters. Names are not case sensitive.
    /// </summary>
    public class IniParser
    {
        private readonly string _path;
        /// <summary>
        /// Every name here has a list in _settings. AddSetting adds to both together, which
        /// SaveSettings relies on when it indexes _settings.
        /// </summary>
        private readonly List<string> _sections = new List<string>();
        private readonly Dictionary<string, List<KeyValuePair<string, string>>> _settings =
            new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase);

        public IniParser(string path)
        {
            _path = path;
            // A missing file leaves the parser empty, and SaveSettings will later create it at
            // _path.
            if (!File.Exists(path))
            {
                return;
            }
            // Lines before any header go into section "". SaveSettings writes that section without
            // a header line.
            string section = String.Empty;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                // Only whole lines starting with ; or # are comments. A ; after a value stays part
                // of the value.
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // "[ Main ]" gives section "Main".
                    section = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int eq = line.IndexOf('=');
                // A key must come before the first '='. "=x" (eq 0) and lines without '=' are
                // skipped, and "a = b=c" gives key "a" with value "b=c".
                if (eq > 0)
                {
                    AddSetting(section, line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
                }
            }
        }

        public string GetSetting(string section, string key)
        {
            List<KeyValuePair<string, string>> entries;
            if (_settings.TryGetValue(section, out entries))
            {
                // The section match is case-insensitive through the dictionary comparer. The key
                // is found by a linear, case-insensitive search.
                int i = entries.FindIndex(e => String.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
                if (i >= 0)
                {
                    return entries[i].Value;
                }
            }
            return null;
        }

        public int GetIntSetting(string section, string key)
        {
            // Math.Round rounds halves to even by default, so a stored 2.5 gives 2 and 3.5 gives
            // 4.
            return (int)Math.Round(GetDoubleSetting(section, key));
        }

        public double GetDoubleSetting(string section, string key)
        {
            double value;
            // The result is ignored on purpose. A failed parse, including a missing setting,
            // leaves value at 0, and a decimal point is always '.'.
            double.TryParse(GetSetting(section, key), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        /// <summary>
        /// Sets a key, replacing the value it had; a new section or key is added at the end.
        /// </summary>
        public void AddSetting(string section, string key, string value)
        {
            List<KeyValuePair<string, string>> entries;
            if (!_settings.TryGetValue(section, out entries))
            {
                entries = new List<KeyValuePair<string, string>>();
                _settings.Add(section, entries);
                _sections.Add(section);
            }
            int i = entries.FindIndex(e => String.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
            if (i >= 0)
            {
                // The stored key's casing is kept and only the value is replaced.
                entries[i] = new KeyValuePair<string, string>(entries[i].Key, value);
            }
            else
            {
                entries.Add(new KeyValuePair<string, string>(key, value));
            }
        }

        /// <summary>
        /// Writes every section back to the file it was read from.
        /// </summary>
        public void SaveSettings()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string section in _sections)
            {
                if (section.Length > 0)
                {
                    sb.AppendLine("[" + section + "]");
                }
                foreach (KeyValuePair<string, string> entry in _settings[section])
                {
                    // Load trims the spaces around '=', so this form reads back the same key and
                    // value.
                    sb.AppendLine(entry.Key + " = " + entry.Value);
                }
                sb.AppendLine();
            }
            // Overwrites the whole file with only the sections held in memory.
            File.WriteAllText(_path, sb.ToString());
        }
    }
}
