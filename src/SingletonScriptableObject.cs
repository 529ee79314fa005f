using UnityEngine;

/// <summary>
/// A settings asset there is one of, loaded from Resources under its type's name.
/// </summary>
public class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<T>(typeof(T).Name);
            }
            return instance;
        }
    }
}
