/*
 * Reads files under Application.streamingAssetsPath, either returning the bytes at once or passing
 * them to a callback from a coroutine; both join the folder and the relative path with a slash.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 管理资源加载器
/// </summary>
public class FileLoaderHelper : MonoBehaviour
{
    /// <summary>
    /// 从应用程序流文件夹中加载
    /// </summary>
    public static byte[] LoadFromStreamAssets(string path)
    {
        // A missing file returns this empty array, never null.
        byte[] data = new byte[] { };
        string filePath = Application.streamingAssetsPath + "/" + path;
        if (System.IO.File.Exists(filePath))
        {
            data = System.IO.File.ReadAllBytes(filePath);
        }
        return data;
    }

    public static IEnumerator LoadFromStreamAssetsAsyc(string path,System.Action<byte[]> callback)
    {
        string filePath = Application.streamingAssetsPath + "/" + path;
        if (System.IO.File.Exists(filePath))
        {
            // The file is read synchronously, so the callback runs before the first yield; a
            // missing file passes null instead.
            callback(System.IO.File.ReadAllBytes(filePath));
        }
        else callback(null);
        yield return null;
    }
}
