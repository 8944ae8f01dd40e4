/*
 * Lazily looks up a single MonoBehaviour of type T. The first Instance call finds one already in
 * the scene or else creates a new GameObject holding T that persists across scene loads. Later
 * calls return the cached reference.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    public static T Instance
    {
        get
        {
            // Unity's overloaded equality treats a destroyed object as null, so a destroyed
            // instance triggers a fresh lookup.
            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T));
                if (FindObjectsOfType(typeof(T)).Length > 1)
                {
                    Debug.LogError("[Singleton] Something went really wrong " +
                        " - there should never be more than 1 singleton!" +
                        " Reopening the scene might fix it.");
                    return _instance;
                }

                if (_instance == null)
                {
                    GameObject singleton = new GameObject();
                    _instance = singleton.AddComponent<T>();
                    singleton.name = "(singleton) " + typeof(T).ToString();
                    DontDestroyOnLoad(singleton);
                }
                else
                {
                    Debug.Log("[Singleton] Using instance already created: " + _instance.gameObject.name);
                }
            }

            return _instance;
        }
    }
}
