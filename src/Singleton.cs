using UnityEngine;

/// <summary>
/// The one T, on a GameObject named after T that is made on first use
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }

            return m_instance;
        }
    }
}
