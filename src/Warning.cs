/*
 * Holds one sensor warning configuration as JSON and exposes typed reads and writes on it through
 * MHJsonParser. The file is chosen from the numeric type and, for type 3, the subtype in the
 * Config singleton. The private constructor loads it, and Save writes back under whichever name
 * was last loaded. CheckSensorData can reload the file once per instance from the device string,
 * passing the new JSON to NewMath and storing the subtype in Config.
 */
using System;
using System.Net.Json;
using UnityEngine;

public class Warning : SingletonA<Warning>
{
    #region Properties
    public JsonObject m_json { get; private set; }
    public int type { get; private set; }
    /// <summary>
    /// Name of the file used by both ReadSensorConfig and Save; a switch in CheckSensorData changes
    /// where Save writes.
    /// </summary>
    private string m_strWarningType;
    /// <summary>
    /// Set on the first CheckSensorData call for the matching type, so later calls do not reload
    /// the file.
    /// </summary>
    private  bool bIs24TCheck;
    private  bool bIs27TCheck;
    #endregion

    #region Constructors
    private Warning()
    {
        Load();
    }
    #endregion

    #region Methods
    public void Load()
    {
        // Mapping: 0 gives warning_32, 1 gives warning_49, 2 gives warning_20, 3 gives warning_24
        // or warning_24A, and 4 gives warning_27. Any other value leaves m_strWarningType
        // unchanged, which is null on the first load.
        type = SingletonA<Config>.Instance.GetValueInt("type");

        if (type == 0)
        {
            m_strWarningType = "warning_32";
        }
        else if (type == 1)
        {
            m_strWarningType = "warning_49";
        }
        else if (type == 2)
        {
            m_strWarningType = "warning_20";
        }
        else if (type == 3)
        {
            var temp = SingletonA<Config>.Instance.GetValueString("subtype");

            // Only the exact subtype "A" selects the 24A file; any other string selects the plain
            // one.
            if (temp.Equals("A"))
            {
                m_strWarningType = "warning_24A";
            }
            else
            {
                m_strWarningType = "warning_24";
            }
        }
        else if (type == 4)
        {
            m_strWarningType = "warning_27";
        }

        m_json = MHFileManager.ReadSensorConfig(m_strWarningType);
    }

    public void Release()
    {
        m_json = null;
    }

    public void Save()
    {
        MHFileManager.Write(m_strWarningType, m_json);
    }

    public int GetValueInt(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetIntegerValue(m_json, key);
    }

    /// <summary>
    /// Reads one element of the array stored under key. A null element yields 0; otherwise
    /// Convert.ToInt32 parses it and throws FormatException on non-numeric text.
    /// </summary>
    public int GetValueInt(string key, int nIdx)
    {
        JsonObject jsonValue = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);

        string temp = SingletonA<MHJsonParser>.Instance.GetArrayValue(jsonValue, nIdx);

        if (temp == null)
        {
            return 0;
        }

        return Convert.ToInt32(temp);
    }

    public double GetValueDouble(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetDoubleValue(m_json, key);
    }

    public double GetValueDouble(string key, int nIdx)
    {
        JsonObject jsonValue = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);

        string temp = SingletonA<MHJsonParser>.Instance.GetArrayValue(jsonValue, nIdx);

        if (temp == null)
        {
            return 0;
        }

        return Convert.ToDouble(temp);
    }

    public void SetObjectValue(string key, string value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }

    public void SetObjectValue(string key, int value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }

    /// <summary>
    /// A missing key is ignored silently, while the getters pass the lookup result straight to
    /// GetArrayValue.
    /// </summary>
    public void SetArrayValue(string key, int nIdx, string value)
    {
        JsonObject jsonValue = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);

        if (jsonValue == null)
        {
            return;
        }

        SingletonA<MHJsonParser>.Instance.SetArrayValue(jsonValue, nIdx, value);
    }

    public void SetArrayValue(string key, int nIdx, int value)
    {
        JsonObject jsonValue = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, key);

        if (jsonValue == null)
        {
            return;
        }

        SingletonA<MHJsonParser>.Instance.SetArrayValue(jsonValue, nIdx, value);
    }

    /// <summary>
    /// For type 3, a dev string containing "PA" selects warning_24A and anything else selects
    /// warning_24. The subtype is saved as "A" or "N", so the next Load opens the same file. For
    /// type 4, warning_27 is reloaded once and the subtype is recorded as "N".
    /// </summary>
    public void CheckSensorData(string dev)
    {
        if (type ==3)
        {
            if (!bIs24TCheck)
            {
                // The flag is set before branching, so only the first device string seen by this
                // instance decides the variant.
                bIs24TCheck = true;
                if(dev.Contains("PA"))
                {
                    m_strWarningType = "warning_24A";
                    m_json = MHFileManager.ReadSensorConfig(m_strWarningType);
                    // NewMath receives the reloaded JSON, so its settings follow the switched
                    // file.
                    Singleton<NewMath>.Instance.SetMathConfig(m_json);
                    SingletonA<Config>.Instance.SetObjectValue("subtype", "A");
                    SingletonA<Config>.Instance.Save();
                    Debug.LogError("24inch type A(2) change ok");
                }
                else
                {
                    m_strWarningType = "warning_24";
                    m_json = MHFileManager.ReadSensorConfig(m_strWarningType);
                    Singleton<NewMath>.Instance.SetMathConfig(m_json);
                    SingletonA<Config>.Instance.SetObjectValue("subtype", "N");
                    SingletonA<Config>.Instance.Save();
                    Debug.LogError("24inch type N(1) change ok");
                }

            }
            
        }

        if (type == 4)
        {
            if (!bIs27TCheck)
            {
                bIs27TCheck = true;
                m_strWarningType = "warning_27";
                m_json = MHFileManager.ReadSensorConfig(m_strWarningType);
                Singleton<NewMath>.Instance.SetMathConfig(m_json);
                SingletonA<Config>.Instance.SetObjectValue("subtype", "N");
                SingletonA<Config>.Instance.Save();
            }
        }
    }
    #endregion
}
