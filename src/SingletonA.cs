using System;

/// <summary>
/// The one T, made on first use through its private constructor
/// </summary>
public class SingletonA<T> where T : class
{
    private static T m_instance;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = (T)Activator.CreateInstance(typeof(T), true);
            }

            return m_instance;
        }
    }
}
