/*
 * Holds a version string and an executable name, read from and written to JSON by JsonUtility,
 * which matches public fields by name.
 */
using UnityEngine;
using System;

[Serializable]
public class SelfUpdateConfig
{

    public string version;
    public string exename;


    public static SelfUpdateConfig CreateFromJson(string jsonString)
    {
        return JsonUtility.FromJson<SelfUpdateConfig>(jsonString);
    }
    public static string SaveToJson(System.Object obj)
    {
        return JsonUtility.ToJson(obj);
    }
}
