/*
 * Gives a component type one reachable instance. Instance returns the cached one, otherwise any T
 * found in the scene, otherwise a new GameObject named after T, kept across scene loads, with T
 * added to it.
 */
using UnityEngine;

/// <summary>
/// http://wiki.unity3d.com/index.php?title=Singleton
/// </summary>
public class SingletonMonoBehaviour <T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance != null)
                return _instance;

            _instance = FindObjectOfType(typeof(T)) as T;
            if (_instance != null) 
                return _instance;

            GameObject go = new GameObject { name = typeof (T).Name };
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<T>();

            return _instance;
        }
    }

}
