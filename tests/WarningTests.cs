/*
 * Points Application.persistentDataPath at a new temp folder holding the warning_24, warning_24A,
 * warning_27 and config JSON files, then checks how Warning loads, edits, saves and picks its
 * settings file. The Config and MHJsonParser singletons outlive each test, and Config keeps the
 * JSON it read first, so the constructor sets type and subtype in memory every time through
 * SetConfig.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class WarningTests : IDisposable
{
    private readonly string m_folder = Directory.CreateTempSubdirectory().FullName;
    private static MHJsonParser Parser => SingletonA<MHJsonParser>.Instance;

    public WarningTests()
    {
        Application.persistentDataPath = m_folder;
        foreach (string size in new[] { "24", "24A", "27" })
        {
            File.WriteAllText(Path.Combine(m_folder, $"warning_{size}.json"), $"{{\"size\": \"{size}\", \"limit\": 3, \"gain\": 1.5, \"levels\": [1, 2]}}");
        }
        File.WriteAllText(Path.Combine(m_folder, "config.json"), "{\"type\": 3, \"subtype\": \"N\"}");
        SetConfig(3, "N");
    }

    public void Dispose()
    {
        Directory.Delete(m_folder, true);
    }

    private static void SetConfig(int type, string subtype)
    {
        // The int overload keeps type a JSON number, while subtype goes in as a string.
        Parser.SetObjectValue(SingletonA<Config>.Instance.m_json, "type", type);
        SingletonA<Config>.Instance.SetObjectValue("subtype", subtype);
    }

    private static string Saved(string name, string key)
    {
        return Parser.GetStringValue(MHFileManager.Read(name), key);
    }

    [Fact]
    public void LoadReadsAndSavesTheFileTheConfigNames()
    {
        Warning warning = SingletonA<Warning>.Instance;
        SetConfig(3, "A");
        warning.Load();

        Assert.Equal("24A", Parser.GetStringValue(warning.m_json, "size"));
        Assert.Equal(3, warning.GetValueInt("limit"));
        Assert.Equal(1.5, warning.GetValueDouble("gain"));
        Assert.Equal(2, warning.GetValueInt("levels", 1));
        Assert.Equal(0, warning.GetValueInt("missing"));
        // Index 2 is past the two-element levels array, so it reads as 0, like a missing key.
        Assert.Equal(0, warning.GetValueInt("levels", 2));
        Assert.Equal(0, warning.GetValueDouble("missing", 0));

        warning.SetObjectValue("limit", 7);
        warning.SetArrayValue("levels", 0, 9);
        warning.SetArrayValue("missing", 0, 9);
        warning.Save();
        // The values below are checked after Release and a fresh Load, not on the edited object
        // alone.
        warning.Release();
        warning.Load();

        Assert.Equal(7, warning.GetValueInt("limit"));
        Assert.Equal(9, warning.GetValueInt("levels", 0));
        Assert.Equal("3", Saved("config", "type"));
    }

    [Theory]
    [InlineData(3, "S24PA01", "24A", "A")]
    [InlineData(3, "S24N01", "24", "N")]
    [InlineData(4, "S27", "27", "N")]
    public void CheckSensorDataPicksTheSettingsOfTheSensor(int type, string sensor, string size, string subtype)
    {
        // Starting from the other subtype lets the last assertion show that CheckSensorData saved
        // the subtype.
        SetConfig(type, subtype == "A" ? "N" : "A");
        // A new Warning, made through its private constructor, apart from the shared singleton.
        Warning warning = (Warning)Activator.CreateInstance(typeof(Warning), true);

        warning.CheckSensorData(sensor);

        Assert.Equal(size, Parser.GetStringValue(warning.m_json, "size"));
        // The very object, not a copy, is handed to NewMath.
        Assert.Same(warning.m_json, Singleton<NewMath>.Instance.m_json);
        Assert.Equal(subtype, Saved("config", "subtype"));
    }
}
