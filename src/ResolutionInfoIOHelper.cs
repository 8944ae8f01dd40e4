using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// 分辨率信息读写
/// </summary>
public class ResolutionInfoIOHelper
{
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
    static string IniPath1 = string.Empty;
    static string IniPath2 = string.Empty;
    /// <summary>
    /// 写入分辨率信息到文件
    /// </summary>
    public static void WriteResolutionInfoToFile()
    {
        string tmpIniPath = "setting.ini";

        //当前分辨率宽高比大于3则不写入，保留原文件
        if (File.Exists(tmpIniPath) && !IsScreenTooWide())
        {
            File.Delete(tmpIniPath);
        }

        try
        {
            ResolutionInfoIOHelper.WriteToFile(tmpIniPath);
        }
        catch (Exception)
        {

        }


    }

    /// <summary>
    /// 读取分辨率信息到文件
    /// </summary>
    public static void ReadResolutionInfoToFile(out int w, out int h)
    {
        w = Screen.width;
        h = Screen.height;
        if (!ReadFromFile(IniPath2, out w, out h))
        {
            ReadFromFile(IniPath1, out w, out h);
        }

    }
    /// <summary>
    /// 判断配置文件是否存在
    /// </summary>
    /// <returns></returns>
    public static bool ExitResolutionInfo()
    {
        DirectoryInfo di = new DirectoryInfo(gameExepath);
        DirectoryInfo[] files = di.GetDirectories();
        bool isTrue = false;
        foreach (DirectoryInfo info in files)
        {
            string tmp = info.Name.Split('\\').Last();
            if (tmp == "Puffer5")
            {
                isTrue = true;
                break;
            }
        }
        string tmpIniPath = "setting.ini";

        IniPath1 = gameExepath;
        if (isTrue)
        {
            IniPath1 += "\\Puffer5\\bin\\pc\\setting.ini";
        }

        IniPath2 = tmpIniPath;

        if (File.Exists(IniPath1))
        {
            return true;
        }
        else if (File.Exists(tmpIniPath))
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
