/*
 * Keeps whatever JSON object SetMathConfig last gave it, and null before that.
 */
using System.Net.Json;

public class NewMath : Singleton<NewMath>
{
    public JsonObject m_json { get; private set; }

    public void SetMathConfig(JsonObject json)
    {
        m_json = json;
    }
}
