// Stand-in for BepInEx 5: the plugin attribute, BaseUnityPlugin with its Config and Logger, a config file that
// reads and rewrites BepInEx/config/<GUID>.cfg under the working directory, and the Chainloader that loads plugins.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"), false);
        }

        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static GameObject ManagerObject { get; private set; }

        // Adds every [BepInPlugin] class of the assembly to the one manager object.
        public static void LoadPlugins(Assembly assembly)
        {
            if (!ManagerObject) ManagerObject = new GameObject("BepInEx_Manager");
            foreach (var type in assembly.GetTypes().Where(type => type.GetCustomAttribute<BepInPlugin>() != null))
                ManagerObject.AddComponent(type);
        }
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        private readonly string sourceName;
        public ManualLogSource(string sourceName) => this.sourceName = sourceName;
        /// <summary>
        /// Writes only to the console, whereas BepInEx passes each line to its log listeners, such
        /// as the console and the LogOutput.log file.
        /// </summary>
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName,10}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{sourceName,10}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private static readonly ManualLogSource Logger = new("BepInEx");
        private readonly string path;
        private readonly Dictionary<(string Section, string Key), string> values = new();
        private readonly Dictionary<(string Section, string Key), string> descriptions = new();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = configPath;
            string section = "";
            if (File.Exists(path))
                foreach (var line in File.ReadAllLines(path).Select(line => line.Trim()))
                    if (line.StartsWith('[') && line.EndsWith(']')) section = line[1..^1];
                    else if (!line.StartsWith('#') && line.Contains('='))
                        values[(section, line[..line.IndexOf('=')].Trim())] = line[(line.IndexOf('=') + 1)..].Trim();
            if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        // The file's value when it has one that can be read, else the default; either way the file then holds it.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            descriptions[(section, key)] = configDescription.Description;
            // Makes a new entry on every call, whereas BepInEx returns the entry already bound
            // under the same section and key.
            var entry = new ConfigEntry<T>(this, section, key, configDescription);
            var value = defaultValue;
            if (values.TryGetValue((section, key), out var text))
                try { value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text); }
                catch (Exception) { Logger.LogWarning($"Setting [{section}] {key} could not be parsed and will be ignored; value: {text}"); }
            entry.Value = value;
            return entry;
        }

        internal void Set(string section, string key, string value)
        {
            values[(section, key)] = value;
            Save();
        }

        public void Save()
        {
            var text = new StringBuilder();
            foreach (var section in values.GroupBy(pair => pair.Key.Section))
            {
                text.AppendLine($"[{section.Key}]").AppendLine();
                foreach (var pair in section)
                {
                    if (descriptions.TryGetValue(pair.Key, out var description)) text.AppendLine("## " + description);
                    text.AppendLine($"{pair.Key.Key} = {pair.Value}").AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
        }
    }

    public sealed class ConfigEntry<T>
    {
        private readonly ConfigFile file;
        private readonly string section, key;
        private T value;
        public ConfigDescription Description { get; }

        internal ConfigEntry(ConfigFile file, string section, string key, ConfigDescription description)
        {
            this.file = file; this.section = section; this.key = key; Description = description;
        }

        // Kept within the acceptable values, and saved at once.
        public T Value
        {
            get => value;
            set
            {
                // Saves on every set and has no SettingChanged event. In BepInEx an equal value
                // changes nothing, and a changed one raises SettingChanged.
                this.value = Description.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);
                file.Set(section, key, TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(this.value));
            }
        }
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null) { Description = description; AcceptableValues = acceptableValues; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public T MinValue { get; }
        public T MaxValue { get; }
        public AcceptableValueRange(T minValue, T maxValue) { MinValue = minValue; MaxValue = maxValue; }
        public override object Clamp(object value) => MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;
    }
}
