/*
 * Defines a serializable block of updater settings that prints as indented JSON. It also holds the
 * file names and path helpers for update data under Unity's streaming assets and persistent data
 * folders.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// 传递给Plugin的数据
/// </summary>
[Serializable]
public struct UpdateParam
{
    //记录更新日志存放路径
    public string dataPath;                //data/存放路径

    //新apk发布通知web服务器列表
    public string apkServerUrlList;
                                         
    // 最新资源发布服务器的web服务器列表
    public string resServerUrlList;
                                         
    //当前客户端应用版本
    public string currentApkVersion;      
                                         
    //当前资源版本
    public string currentResVersion;      

    //将来可能拓展用的参数, 暂时随便填写
    public int appId;                      //1

    // 解压文件资源路径
    public string ifsFilePath;

    // 解压文件名
    public string ifsFileName;

    // APK文件路径 
    public string apkPath;

    // 最大下载速度(KB)  付费加速功能
    public int maxDownloadSpeed;

    // 日志开关
    public bool enableLog;

    /// <summary>
    /// JsonUtility writes every public field with pretty printing, so a logged value shows each
    /// setting by name.
    /// </summary>
    public override string ToString()
    {
        return JsonUtility.ToJson(this, true);
    }
}

public class UpdateConfig
{
    // 解压出来的文件名
    public const string EXTRACT_IFS_FILE = "files_pc.ifs";
    // 资源是第几个分支
    public const string RESOURCES_FILE_NAME = "files_pc.ifs.res";
    // 资源备份分支
    public const string RESOURCES_BACKUP_FILE_NAME = "files_pc.ifs.backup";
    // 服务器配置文件
    public const string SERVER_CONFIG_FILE = "ServerConfig.json";
    // 本地配置文件
    public const string CLIENT_CONFIG_FILE = "ClientConfig.json";

    public const string RESTORE_TAG_FILE = "recoverTag.txt";

    /// <summary>
    /// 获取当前App Data正在使用的应用程序路径
    /// </summary>
    public static string GetCurrentVersionApkPath()
    {
        // The persistent data folder itself, with no subfolder added.
        return Application.persistentDataPath;
    }

    /// <summary>
    ///  获取第一份ifs解压文件路径
    /// </summary>
    public static string GetFirstExtractIfsPath()
    {
        // Joined with a forward slash, as are the other paths here, regardless of the platform
        // separator.
        return Application.streamingAssetsPath + "/" + EXTRACT_IFS_FILE;
    }

    //获取当前资源更新包保存路径
    public static string GetResourceDownloadDirectory()
    {
        // The same AssetBundles folder that UIVideoPlayer_Slim.GetFileUrl searches first for local
        // movies.
        return Application.persistentDataPath + "/AssetBundles";
    }

    //获取选角资源更新包保存路径
    public static string GetRoleSelectResPath()
    {
        // Kept in its own RoleSelect subtree, apart from the main download folder.
        return Application.persistentDataPath + "/RoleSelect/AssetBundles";
    }
}
