using UnityEngine;

/// <summary>
/// Base class for a MonoBehaviour singleton that survives scene loads.
/// </summary>
/// <typeparam name="T">A sub-class to have a singleton of</typeparam>
public class UnitySingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    // our local instance variable
    private static T _instance;

    /// <summary>
    /// Lock for thread-safe access to the instance.
    /// </summary>
    private static object _lock = new object();

    /// <summary>
    /// If we are quitting the application.
    /// </summary>
    private static bool applicationIsQuitting = false;

    /// <summary>
    /// Instance of the singleton.
    /// </summary>
    public static T Instance
    {
        get
        {
            // Once the application quits, Instance returns null from then on and never
            // recreates.
            if (applicationIsQuitting)
            {
                Debug.LogWarning("[Singleton] Instance '" + typeof(T) + "' already destroyed on application quit." + " Won't create again - returning null.");
                return null;
            }

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // With duplicates found, the first one is returned without being marked
                    // DontDestroyOnLoad.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError("[Singleton] Something went really wrong " +
                                       " - there should never be more than 1 singleton!" +
                                       " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        // make a singleton if we indeed don't have one
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) " + typeof(T);

                        DontDestroyOnLoad(singleton);
                    }
                    else {
						// once again, don't destroy on load
						DontDestroyOnLoad(_instance.gameObject);
                    }

                  
                }

                return _instance;
            }
        }
    }

    /// <summary>
    /// Set at quit only, so an instance or duplicate destroyed in play leaves Instance working.
    /// Overrides should call base.
    /// </summary>
    public virtual void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
}
