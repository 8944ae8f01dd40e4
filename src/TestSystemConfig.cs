/*
 * Holds one flag read from JSON through JsonUtility; a missing key leaves it false.
 */
using System;
using UnityEngine;

[Serializable]
public class TestSystemConfig
{
    public bool FreezeWuxiaVersion;
    
    public static TestSystemConfig CreateFromJson(string jsonString)
    {
        return JsonUtility.FromJson<TestSystemConfig>(jsonString);
    }
}
