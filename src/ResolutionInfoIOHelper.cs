/*
 * Persists the current Unity screen resolution and fullscreen flag to a small INI-style file, and
 * reads a width and height back from one of two candidate files. HasResolutionInfo must run before
 * ReadResolutionInfoFromFile because it fills the two static paths the reader tries. While both
 * paths are still empty, the reader falls back to the live screen size. Writing and reading share
 * one fixed line layout: the section header, the fullscreen flag, then the width on the third line
 * and the height on the fourth.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// 分辨率信息读写
/// </summary>
public class ResolutionInfoIOHelper
{
    /// <summary>
    /// Base directory searched for the game subfolder. It defaults to the process working directory
    /// and can be replaced through Path before HasResolutionInfo runs.
    /// </summary>
    static string gameExepath = Environment.CurrentDirectory;
    public static string Path
    {
        get
        {
            return gameExepath;
        }
        set
        {
            gameExepath = value;
        }

    }
    static string GameIniPath = string.Empty;
    static string LocalIniPath = string.Empty;
    /// <summary>
    /// 写入分辨率信息到文件
    /// </summary>
    public static void WriteResolutionInfoToFile()
    {
        // A relative path resolves against the working directory, not against gameExepath.
        string iniPath = "setting.ini";

        //当前分辨率宽高比大于3则不写入，保留原文件
        if (File.Exists(iniPath) && !IsScreenTooWide())
        {
            File.Delete(iniPath);
        }

        try
        {
            ResolutionInfoIOHelper.WriteToFile(iniPath);
        }
        catch (Exception)
        {

        }


    }

    /// <summary>
    /// 从文件读取分辨率信息
    /// </summary>
    public static void ReadResolutionInfoFromFile(out int w, out int h)
    {
        w = Screen.width;
        h = Screen.height;
        // The local file wins; the game-folder file is tried only when the local read fails. On
        // that fallback, ReadFromFile starts again from the screen size, so no half-read value
        // from the first file survives.
        if (!ReadFromFile(LocalIniPath, out w, out h))
        {
            ReadFromFile(GameIniPath, out w, out h);
        }

    }
    /// <summary>
    /// 判断配置文件是否存在
    /// </summary>
    /// <returns></returns>
    public static bool HasResolutionInfo()
    {
        DirectoryInfo di = new DirectoryInfo(gameExepath);
        DirectoryInfo[] subDirs = di.GetDirectories();
        bool hasGameFolder = false;
        foreach (DirectoryInfo info in subDirs)
        {
            string folderName = info.Name.Split('\\').Last();
            if (folderName == "Puffer5")
            {
                hasGameFolder = true;
                break;
            }
        }
        string iniPath = "setting.ini";

        // When the subfolder is absent, GameIniPath stays the bare base directory. File.Exists is
        // false for a directory, so only the local file can count.
        GameIniPath = gameExepath;
        if (hasGameFolder)
        {
            GameIniPath += "\\Puffer5\\bin\\pc\\setting.ini";
        }

        LocalIniPath = iniPath;

        if (File.Exists(GameIniPath))
        {
            return true;
        }
        else if (File.Exists(iniPath))
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    static void WriteToFile(string path)
    {
        //当前分辨率宽高比大于3则不写入
        if (IsScreenTooWide())
        {
            Debug.LogErrorFormat("Error Screen:{0},{1}", Screen.width, Screen.height);
            return;
        }
        FileStream fileStream = new FileStream(path, FileMode.Create);
        StreamWriter sw = new StreamWriter(fileStream);

        sw.WriteLine("[Display]");
        if (Screen.fullScreen)
        {
            sw.WriteLine("requestedFullscreen=1");
        }
        else
        {
            sw.WriteLine("requestedFullscreen=0");
        }
        sw.WriteLine("requestedWidth=" + Screen.width.ToString());
        sw.WriteLine("requestedHeight=" + Screen.height.ToString());

        sw.Close();
        fileStream.Close();
    }

    static bool IsScreenTooWide()
    {
        // Example: 3840x1080 gives 3.56, which is too wide, while 2560x1080 gives 2.37, which is
        // accepted. The float cast prevents integer division, which would turn 2.37 into 2.
        return (float)Screen.width / Screen.height > 3.0f;
    }

    static bool ReadFromFile(string path, out int w, out int h)
    {
        w = Screen.width;
        h = Screen.height;

        if (String.IsNullOrEmpty(path))
        {
            return false;
        }

        if (!File.Exists(path))
        {
            return false;
        }

        try
        {
            string[] lines = File.ReadAllLines(path);

            // Only the lines at index 2 and 3 are read, matching the order WriteToFile emits. A
            // line without exactly one '=' leaves that value at the screen size, while a
            // non-numeric value throws and is reported as a failed read.
            if (lines.Length >= 3)
            {
                string line = lines[2];
                string[] values = line.Split('=');
                if (values.Length == 2)
                {
                    w = int.Parse(values[1]);
                }
            }

            if (lines.Length >= 4)
            {
                string line = lines[3];
                string[] values = line.Split('=');
                if (values.Length == 2)
                {
                    h = int.Parse(values[1]);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("ResolutionInfoIOHelper ReadFromFile ex " + ex.ToString());
            return false;
        }

        return true;
    }

}
