/*
 * Read parses a whole file, and Write replaces the whole file with the object's JSON text, so
 * edits last only through a read, change and write round trip. ReadSensorConfig reads exactly as
 * Read does.
 */
using System.IO;
using System.Net.Json;
using UnityEngine;

/// <summary>
/// Each named JSON document is the file name.json in Application.persistentDataPath
/// </summary>
public static class MHFileManager
{
    #region Methods
    public static JsonObject Read(string name)
    {
        return JsonObject.Parse(File.ReadAllText(GetPath(name)));
    }

    public static JsonObject ReadSensorConfig(string name)
    {
        return Read(name);
    }

    public static void Write(string name, JsonObject json)
    {
        File.WriteAllText(GetPath(name), json.ToString());
    }

    private static string GetPath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name + ".json");
    }
    #endregion
}
