// Stand-in for the mod loader's settings (BepInEx.Configuration): a settings file of sections and
// `Key = value` lines, whose entries are bound with defaults, read back, clamped and saved.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BepInEx.Configuration;

public sealed record ConfigDefinition(string Section, string Key);

public sealed class ConfigFile
{
    private readonly string m_path;
    private readonly Dictionary<ConfigDefinition, string> m_stored = new();
    private readonly Dictionary<ConfigDefinition, ConfigEntryBase> m_entries = new();

    /// <summary>
    /// Stored values are read once here and taken up as their entries are bound.
    /// </summary>
    public ConfigFile(string path)
    {
        m_path = path;
        if (!File.Exists(path))
        {
            return;
        }
        var section = "";
        foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
        {
            var split = line.IndexOf('=');
            if (line.StartsWith('[') && line.EndsWith(']'))
            {
                section = line[1..^1];
            }
            else if (split > 0 && !line.StartsWith('#'))
            {
                m_stored[new ConfigDefinition(section, line[..split].Trim())] = line[(split + 1)..].Trim();
            }
        }
    }

    public ICollection<ConfigDefinition> Keys => m_entries.Keys;
    public ConfigEntryBase this[ConfigDefinition key] => m_entries[key];

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
    {
        var definition = new ConfigDefinition(section, key);
        var entry = new ConfigEntry<T>(this, definition, defaultValue, configDescription);
        // Binding a key a second time replaces its entry in this stub, whereas BepInEx hands back
        // the entry already bound.
        m_entries[definition] = entry;
        if (m_stored.TryGetValue(definition, out var stored))
        {
            try
            {
                entry.SetSerializedValue(stored);
            }
            catch (FormatException)
            {
                // A value that does not parse leaves the default, and the save below replaces it.
            }
        }
        Save();
        return entry;
    }

    /// <summary>
    /// Writes every bound entry, a section at a time, with its description as a comment.
    /// </summary>
    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(m_path));
        using var writer = new StreamWriter(m_path);
        // Only bound entries are written, each with just its description, so a stored key that is
        // never bound drops out of the file; BepInEx also writes unbound stored values back and
        // adds the setting type and default value as comments.
        foreach (var section in m_entries.Values.GroupBy(e => e.Definition.Section))
        {
            writer.WriteLine($"[{section.Key}]");
            foreach (var entry in section)
            {
                writer.WriteLine();
                writer.WriteLine($"## {entry.Description.Description}");
                writer.WriteLine($"{entry.Definition.Key} = {entry.GetSerializedValue()}");
            }
            writer.WriteLine();
        }
    }
}

public abstract class ConfigEntryBase
{
    protected ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType, ConfigDescription description)
    {
        ConfigFile = configFile;
        Definition = definition;
        SettingType = settingType;
        Description = description;
    }

    public ConfigFile ConfigFile { get; }
    public ConfigDefinition Definition { get; }
    public Type SettingType { get; }
    public ConfigDescription Description { get; }
    public abstract object BoxedValue { get; set; }

    /// <summary>
    /// Numbers in the invariant culture and enums by name, as in the file. Throws FormatException.
    /// </summary>
    public void SetSerializedValue(string value)
    {
        if (SettingType.IsEnum && !Enum.IsDefined(SettingType, value))
        {
            throw new FormatException($"'{value}' is not a {SettingType.Name}");
        }
        BoxedValue = SettingType.IsEnum
            ? Enum.Parse(SettingType, value)
            : Convert.ChangeType(value, SettingType, CultureInfo.InvariantCulture);
    }

    public string GetSerializedValue() => Convert.ToString(BoxedValue, CultureInfo.InvariantCulture);
}

public sealed class ConfigEntry<T> : ConfigEntryBase
{
    private T m_value;

    internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription description)
        : base(configFile, definition, typeof(T), description)
    {
        m_value = defaultValue;
    }

    public event EventHandler SettingChanged;

    /// <summary>
    /// A new value is clamped into the acceptable range, saved, and announced when it differs.
    /// </summary>
    public T Value
    {
        get => m_value;
        set
        {
            var clamped = Description.AcceptableValues is { } range ? (T)range.Clamp(value) : value;
            if (Equals(m_value, clamped))
            {
                return;
            }
            m_value = clamped;
            ConfigFile.Save();
            SettingChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public override object BoxedValue
    {
        get => Value;
        set => Value = (T)value;
    }
}

public sealed class ConfigDescription
{
    public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
    {
        Description = description;
        AcceptableValues = acceptableValues;
        Tags = tags;
    }

    public string Description { get; }
    public AcceptableValueBase AcceptableValues { get; }
    public object[] Tags { get; }
}

public abstract class AcceptableValueBase
{
    public abstract object Clamp(object value);
}

public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
{
    /// <summary>
    /// There is no check here that the minimum lies below the maximum, unlike BepInEx, whose
    /// constructor throws in that case.
    /// </summary>
    public AcceptableValueRange(T minValue, T maxValue)
    {
        MinValue = minValue;
        MaxValue = maxValue;
    }

    public T MinValue { get; }
    public T MaxValue { get; }

    public override object Clamp(object value) =>
        MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;
}
