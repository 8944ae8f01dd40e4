/*
 * Holds a URL, a list of ids and one further id, converted from and to JSON by JsonUtility.
 * SaveToJson accepts any object, not only this type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class ServerConfig
{

    public string PufferURL;
    public List<uint> PufferIds;
    public uint SelfUpdatePufferId;


    public static ServerConfig CreateFromJson(string jsonString)
    {
        return JsonUtility.FromJson<ServerConfig>(jsonString);
    }
    public static string SaveToJson(System.Object obj)
    {
        return JsonUtility.ToJson(obj);
    }
}
