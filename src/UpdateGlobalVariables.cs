/// <summary>
/// 全局变量
/// </summary>
public static class UpdateGlobalVariables
{
    //<------------------------------
    //全局变量, 进度条信息
    //------------------------------>
    public static int updateType; //0, 资源, 1, 安装包
    /// <summary>
    /// These are plain static fields shared by every reader and writer without locking. They keep
    /// their values across scenes until assigned again.
    /// </summary>
    public static float amount;   //进度条的值
    public static uint now;       //当前进度值
    /// <summary>
    /// Starts at 1 rather than 0, so a ratio of now to total is defined before a real total is set.
    /// </summary>
    public static uint total = 1; //总共进度
    /// <summary>
    /// Starts true, unlike the other flags, which default to false.
    /// </summary>
    public static bool isDownloading = true; //下载是否完毕

    //<------------------------------
    //全局变量, 说明信息
    //------------------------------>
    public static string text = string.Empty;
    /// <summary>
    /// Both text fields start empty rather than null, so they can be shown or joined before their
    /// first assignment.
    /// </summary>
    public static string versionText = string.Empty;

    //<------------------------------
    //全局变量, 版本信息
    //------------------------------>
    public static bool isGetVersion;
    public static string versionCustomString;
    public static string versionDescString;

    //<------------------
    //全局变量, 错误信息
    //------------------
    public static bool isUpdateSuccess;
    public static uint errorCode;
    public static string errorText;

    //<--------------------
    //全局变量, 场景跳转
    //-------------------->
    public static bool isConfirmUpdate; //是否确认更新
    public static bool rebuildOutFile;  //是否重新解压
    public static bool isSkip;         //是否跳过

    //<-----------------------------------
    //全局变量, 用户提示信息-二次确认框
    //----------------------------------->
    public static bool confirmInstallAPK;
    public static bool isCancelled;

    //<------------
    //全局变量, 其他
    //------------>
    public static bool confirmMobileNetUpdate;
    public static bool waitLocalNetwork;
    public static bool isRestart;
    public static bool needRestart;
    public static bool isFirstExtractSuccess;
    public static bool isForce;
    public static bool isTrialVersion;
}
