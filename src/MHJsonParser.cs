using System;
using System.Globalization;
using System.Net.Json;

public class MHJsonParser : SingletonA<MHJsonParser>
{
    #region Constructors
    private MHJsonParser()
    {
    }
    #endregion

    #region Methods
    /// <summary>
    /// 0 when the key is missing
    /// </summary>
    public int GetIntegerValue(JsonObject json, string key)
    {
        return Convert.ToInt32(GetStringValue(json, key), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 0 when the key is missing
    /// </summary>
    public double GetDoubleValue(JsonObject json, string key)
    {
        return Convert.ToDouble(GetStringValue(json, key), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// null when the key is missing
    /// </summary>
    public string GetStringValue(JsonObject json, string key)
    {
        return json[key]?.ToString();
    }

    /// <summary>
    /// null when the key is missing
    /// </summary>
    public JsonObject GetJsonObject(JsonObject json, string key)
    {
        return json[key];
    }

    /// <summary>
    /// The element as text, null when the array or the element is missing
    /// </summary>
    public string GetArrayValue(JsonObject array, int nIdx)
    {
        if (array == null || nIdx >= array.Count)
        {
            return null;
        }

        return array[nIdx]?.ToString();
    }

    public void SetObjectValue(JsonObject json, string key, string value)
    {
        json[key] = new JsonObject(value);
    }

    public void SetObjectValue(JsonObject json, string key, int value)
    {
        json[key] = new JsonObject(value);
    }

    public void SetArrayValue(JsonObject array, int nIdx, string value)
    {
        array[nIdx] = new JsonObject(value);
    }

    public void SetArrayValue(JsonObject array, int nIdx, int value)
    {
        array[nIdx] = new JsonObject(value);
    }
    #endregion
}
