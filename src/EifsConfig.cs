/*
 * Holds the service address from a JSON settings file and converts between JSON text and objects
 * through Unity's JsonUtility.
 */
using UnityEngine;

[System.Serializable]
public class EifsConfig
{
    /// <summary>
    /// JsonUtility fills public fields by name, so only a JSON key named eifsUrl sets this.
    /// </summary>
    public string eifsUrl;

    public EifsConfig() { }
    /// <summary>
    /// json str to configs
    /// </summary>
    /// <param name="jsonString"></param>
    /// <returns></returns>
    public static EifsConfig CreateFromJson(string jsonString)
    {
        return JsonUtility.FromJson<EifsConfig>(jsonString);
    }

    /// <summary>
    /// save configs to json str;
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static string SaveToJson(System.Object obj)
    {
        return JsonUtility.ToJson(obj);
    }

}
