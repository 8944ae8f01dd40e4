/*
 * Reads an optional JSON file from the streaming assets folder in Awake and exposes its flag.
 * Without the file, or before Awake, the property reports false.
 */
using System.IO;
using UnityEngine;

public class TestSystemManager : Singleton<TestSystemManager>
{
    static string TEST_CONFIG_FILE = "TestConfigForWuxia.json";
    private TestSystemConfig testSystemConfig=null;

    void Awake()
    {
        string fileName = Application.streamingAssetsPath + Path.DirectorySeparatorChar + TEST_CONFIG_FILE;
        // A missing file is not an error; testSystemConfig stays null.
        if (File.Exists(fileName))
        {
            string json = File.ReadAllText(fileName);
            testSystemConfig = TestSystemConfig.CreateFromJson(json);
        }

    }

    public bool IsWuxiaVersionFreezed
    {
        get
        {
            if(null!=testSystemConfig)
            {
                return testSystemConfig.FreezeWuxiaVersion;
            }
            return false;
        }
    }
}
