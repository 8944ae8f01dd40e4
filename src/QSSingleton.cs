/*
 * Generic lazy singleton base: CreateInstance builds the single T once, Instance returns it (null
 * before creation or after DestroyInstance), and the protected constructor throws if an instance
 * already exists.
 */
using System;

public class QSSingleton<T> where T : QSSingleton<T>, new()
{
    protected static T instance;

    protected QSSingleton()
    {
        if (instance != null)
        {
            throw new InvalidOperationException("Cannot create duplicated singleton object!");
        }
    }

    public static T Instance
    {
        get
        {
            return instance;
        }
    }

    public static void CreateInstance()
    {
        if (instance == null)
        {
            instance = new T();
        }
    }

    public static void DestroyInstance()
    {
        if (instance == null)
        {
            return;
        }
        // Runs the subclass's OnDestroy hook before clearing the reference, so CreateInstance can
        // build a fresh instance afterwards.
        instance.OnDestroy();
        instance = null;
    }

    public virtual void OnDestroy()
    {

    }
}
