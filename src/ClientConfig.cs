/*
 * Holds launcher settings read from JSON: CreateFromJson lets Unity's JsonUtility fill the public
 * fields by name, and a key missing from the JSON leaves its field at the default.
 */
using UnityEngine;
using System;


[Serializable]
public class ClientConfig
{

    public bool HasXVersionQSGame;
    public bool AlwaysHasXVersionQualification;
    public string XVersionContentHashName;
    public int XVersionQualificationPercentage;
    public bool AlwaysLaunchXVersionWhenQualified;
    public string VersionDifferenceDesc;
    public string XVersionDesc;
    public string NormalVersionDesc;
    public string XVersionWorkingDir;
    public string XVersionExecutableDir;


    public static ClientConfig CreateFromJson(string jsonString)
    {
        return JsonUtility.FromJson<ClientConfig>(jsonString);
    }
}
