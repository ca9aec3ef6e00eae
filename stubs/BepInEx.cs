// Stand-in for BepInEx, the plug-in loader: the plug-in base class and attributes, the config
// folder, and config files that read and write their own file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour { }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags) { }
    }

    public static class Paths
    {
        /// <summary>The folder of the plug-ins' config files; the loader sets it.</summary>
        public static string ConfigPath { get; set; } = "config";
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDefinition
    {
        public string Section { get; }
        public string Key { get; }

        public ConfigDefinition(string section, string key) { Section = section; Key = key; }
    }

    public class ConfigDescription
    {
        public string Description { get; }

        public ConfigDescription(string description) { Description = description; }
    }

    public class ConfigEntry<T>
    {
        public T Value { get; }

        internal ConfigEntry(T value) { Value = value; }
    }

    /// <summary>
    /// One file of "[Section]" headers and "Key = value" lines. Bind returns the stored value, or
    /// stores and writes the default where the file lacks the entry.
    /// </summary>
    public class ConfigFile
    {
        readonly string path;
        readonly List<string[]> entries = new List<string[]>(); // section, key, value, description

        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = configPath;
            string section = "";
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Trim()) : Enumerable.Empty<string>())
            {
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && line.Contains("="))
                {
                    int equals = line.IndexOf('=');
                    entries.Add(new[] { section, line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim(), "" });
                }
            }
            if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription)
        {
            var entry = entries.Find(e => e[0] == configDefinition.Section && e[1] == configDefinition.Key);
            if (entry == null) entries.Add(entry = new[] { configDefinition.Section, configDefinition.Key, Convert.ToString(defaultValue, CultureInfo.InvariantCulture), "" });
            entry[3] = configDescription.Description;
            Save();
            return new ConfigEntry<T>((T)Convert.ChangeType(entry[2], typeof(T), CultureInfo.InvariantCulture));
        }

        void Save()
        {
            var text = new StringBuilder();
            foreach (var section in entries.Select(e => e[0]).Distinct())
            {
                text.Append("[").Append(section).AppendLine("]").AppendLine();
                foreach (var entry in entries.Where(e => e[0] == section))
                {
                    if (entry[3] != "") text.Append("## ").AppendLine(entry[3]);
                    text.Append(entry[1]).Append(" = ").AppendLine(entry[2]).AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, text.ToString());
        }
    }
}
