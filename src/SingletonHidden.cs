/*
 * Creates one T through its parameterless constructor on first Instance access. Destroy disposes
 * it and clears the field, so the next access builds a fresh one.
 */
using System;
using System.Runtime.CompilerServices;

public class SingletonHidden<T> where T : IDisposable, new()
{
    private static T _instance = default(T);

    public static T Instance
    {
        get 
        {
            if(null == _instance)
            {
                _instance = new T();
            }
            return _instance;
        }
    }

    public static void Destroy()
    {
        if (null != _instance)
        {
            _instance.Dispose();
            _instance = default(T);
        }
    }
}
