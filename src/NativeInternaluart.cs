using UnityEngine;

/// <summary>
/// Bridge to the device's native UART plugin (the STM board)
/// </summary>
public class NativeInternaluart : Singleton<NativeInternaluart>
{
    private AndroidJavaObject m_plugin;

    public void Init()
    {
        m_plugin = new AndroidJavaObject("com.fentador.internaluart.InternalUart");
    }

    public void ComPortInit()
    {
        m_plugin.Call("ComPortInit");
    }

    public void Disconnect()
    {
        m_plugin.Call("Disconnect");
    }

    public void StopSerialCheck(bool bStop)
    {
        m_plugin.Call("StopSerialCheck", bStop);
    }
}
