/*
 * Holds the config JSON, which the private constructor reads from config.json on the first
 * SingletonA<Config>.Instance access. The getters and the setter go through the MHJsonParser
 * singleton, and changes stay in memory until Save writes the whole object back.
 */
using System.Net.Json;

public class Config : SingletonA<Config>
{
    #region Properties
    public JsonObject m_json { get; private set; }
    #endregion

    #region Constructors
    private Config()
    {
        m_json = MHFileManager.Read("config");
    }
    #endregion

    #region Methods
    public int GetValueInt(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetIntegerValue(m_json, key);
    }

    public string GetValueString(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetStringValue(m_json, key);
    }

    public void SetObjectValue(string key, string value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }

    public void Save()
    {
        MHFileManager.Write("config", m_json);
    }
    #endregion
}
