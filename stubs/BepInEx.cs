// Stand-in for the BepInEx loader: plugin attributes, the config file and the chainloader that
// creates a plugin. Not the real loader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public string DependencyGUID { get; }

        public BepInDependency(string DependencyGUID)
        {
            this.DependencyGUID = DependencyGUID;
        }
    }

    public static class Paths
    {
        /// <summary>The config folder; the host sets it.</summary>
        public static string ConfigPath = Path.Combine(AppContext.BaseDirectory, "BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), true);
        }

        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>Finds the [BepInPlugin] class of the assembly and adds it to a new GameObject, so Awake runs.</summary>
        public static BaseUnityPlugin LoadPlugin(Assembly assembly)
        {
            // Takes the first type that has [BepInPlugin] and ignores BepInDependency. BepInEx's
            // chainloader loads every plugin in dependency order and skips those missing a hard
            // dependency.
            Type type = assembly.GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
            return (BaseUnityPlugin)new GameObject(type.Name).AddComponent(type);
        }
    }
}

namespace BepInEx.Configuration
{
    /// <summary>A "[Section]" and "Key = value" file; Bind takes the file's value, else writes the default.</summary>
    public class ConfigFile
    {
        private readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();
        public string ConfigFilePath { get; }

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (File.Exists(configPath))
            {
                string section = "";
                foreach (string raw in File.ReadAllLines(configPath))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                    else if (!line.StartsWith("#") && line.Contains("="))
                    {
                        int eq = line.IndexOf('=');
                        Section(section)[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
                }
            }
            else if (saveOnInit) Save();
        }

        private Dictionary<string, string> Section(string name)
        {
            if (!sections.TryGetValue(name, out var keys)) sections[name] = keys = new Dictionary<string, string>();
            return keys;
        }

        /// <summary>
        /// The description is dropped here, whereas BepInEx writes it into the .cfg as a comment
        /// above the key.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T>(this, section, key);
            if (Section(section).TryGetValue(key, out string text)) entry.SetSilently((T)Convert.ChangeType(text, typeof(T)));
            else entry.Value = defaultValue;
            return entry;
        }

        internal void Set(string section, string key, object value)
        {
            Section(section)[key] = value is bool b ? (b ? "true" : "false") : value.ToString();
            Save();
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllLines(ConfigFilePath, sections.SelectMany(s =>
                new[] { "[" + s.Key + "]" }.Concat(s.Value.Select(k => k.Key + " = " + k.Value)).Concat(new[] { "" })));
        }
    }

    public class ConfigEntry<T>
    {
        private readonly ConfigFile file;
        private readonly string section;
        private readonly string key;
        private T value;

        internal ConfigEntry(ConfigFile file, string section, string key)
        {
            this.file = file;
            this.section = section;
            this.key = key;
        }

        internal void SetSilently(T newValue) => value = newValue;

        public T Value
        {
            get => value;
            // Only stores the value and saves it; BepInEx's ConfigEntry also raises
            // SettingChanged.
            set
            {
                this.value = value;
                file.Set(section, key, value);
            }
        }
    }
}
