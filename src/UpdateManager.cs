/*
 * Runs a Unity launcher's update flow and then starts the game. Awake loads the server and client
 * JSON configs, a restore tag file and version.txt, decides whether this machine qualifies for an
 * alternate game build, and initialises the GCloud SDK. StartUpdate runs MainProgress as a
 * coroutine: a self-update package is fetched and its version compared with the local one, which
 * may launch an installer and quit; otherwise each configured resource package is restored or
 * downloaded in order through a temporary PufferRestoreMgr component. Dialogs go through the
 * VersionPanel, and coroutines wait on flags set by the dialog callbacks. Once every package
 * succeeds, version.txt is synced, a sound bank archive is unzipped on a worker thread, the game
 * is launched and the launcher quits.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Awake must run before StartUpdate, because MainProgress and its helpers read ServerConfig and
/// the qualification flag that Awake fills in.
/// </summary>
public class UpdateManager : Singleton<UpdateManager> {
	
	/// <summary>
	/// Raw contents of version.txt, or InvalidVersion when that file is missing or empty;
	/// ApkVersion parses it lazily into apkVersion.
	/// </summary>
	static string fullVersion;
	static Version apkVersion;
    /// <summary>
    /// Set only when a newer self-update version is found; MainProgress then skips every resource
    /// package, since that branch always ends in Application.Quit.
    /// </summary>
    bool skipGameResourceUpdate;
	/// <summary>
	/// Sums the add, delete and update file counts of every package job in this run, the
	/// self-update package included, whether or not the job succeeded.
	/// </summary>
	public uint gameResourceUpgradeCount;
    VersionPanel versionPanel;

	/// <summary>
	/// Has four zero segments, so ParseVersion accepts it but CheckSelfUpdateVersion rejects
	/// all-zero versions; a missing version file therefore never triggers a self-update prompt.
	/// </summary>
	static string InvalidVersion = "0.0.0.0";
	/// <summary>
	/// A version string must have exactly this many dot-separated integer segments to parse.
	/// </summary>
	static int VersionSegCount = 4;
    /// <summary>
    /// Both paths are resolved under GetPufferDownloadPath in StartGame; "Puffer5" is the folder
    /// that the fifth resource package downloads into.
    /// </summary>
    public static string gameRelativeWorkingDir = @"Puffer5/bin/pc";
    public static string gameExecutableName = "qsgame.exe";
    /// <summary>
    /// JSON holding the latest launcher version and installer name, read by
    /// CheckVersionAndDoSelfUpdate once the self-update package has been downloaded.
    /// </summary>
    public static string selfUpdateConfigPath = @"SelfUpdate/bin/updateconfig.json";
    public static string selfUpdatePufferFolderName = @"SelfUpdate";

	/// <summary>
	/// Decided once in Awake; StartGame only picks the alternate build when this is true and
	/// launchXVersionQSGame was also set by XVersionSelectProgress.
	/// </summary>
	bool xversionQSGameQualified = false;
    bool launchXVersionQSGame = false;

    /// <summary>
    /// Compared with the 1-based package index, not with a package id, so it matches the job whose
    /// folder is "Puffer5".
    /// </summary>
    uint PreDownloadHintOverridePufferIdForTencentPcHelper = 5;

    public const long kGameID = 0;
    public const string kGameKey = "YOUR_GAME_KEY";

    /// <summary>
    /// Static and loaded once per process; the null guards in the loaders keep the first values if
    /// Awake runs again.
    /// </summary>
    static ServerConfig serverConfig;
    static ClientConfig clientConfig;
    static RestoreConfig restoreConfig;

    class RestoreConfig
    {
        public bool needRestore = false;
    }

    /// <summary>
    /// Returns the parent of the Unity data folder; package folders, the installer and the game
    /// executable are all resolved under it. For example, a data path of C:/L/launcher_Data gives
    /// C:\L on Windows.
    /// </summary>
    public static string GetPufferDownloadPath()
    {
        DirectoryInfo projectDir = new DirectoryInfo(Application.dataPath);
        return projectDir.Parent.FullName;
    }

    void Awake()
    {
        // Order matters: CheckXVersionQualification reads clientConfig, so LoadClientConfig has to
        // run before it.
        LoadServerConfig();
        LoadClientConfig();
        LoadRestoreTag();
        LoadVersion();
        CheckXVersionQualification();
        InitSDK();
    }

    public static ServerConfig ServerConfig { get { return serverConfig; } }

    static void LoadServerConfig()
    {
        if (serverConfig != null)
        {
            return;
        }

        // A ServerConfig.json in persistent data takes precedence; if none exists there, the copy
        // bundled in streaming assets is read instead.
        if (!string.IsNullOrEmpty(Application.persistentDataPath))
        {
            string serverConfigPath = Application.persistentDataPath + "/ServerConfig.json";
            if (File.Exists(serverConfigPath))
            {
                string serverConfigContent = File.ReadAllText(serverConfigPath);
                serverConfig = global::ServerConfig.CreateFromJson(serverConfigContent);
                return;
            }
        }

        {
            // The bytes are wrapped in a stream so that StreamReader can decode them to text
            // before the JSON is parsed.
            var ms = new MemoryStream(FileLoaderHelper.LoadFromStreamAssets("ServerConfig.json"));
            StreamReader sr = new StreamReader(ms);
            serverConfig = global::ServerConfig.CreateFromJson(sr.ReadToEnd());
        }
    }

    static void LoadClientConfig()
    {
        if (clientConfig != null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(Application.streamingAssetsPath))
        {
            string clientConfigPath = Application.streamingAssetsPath + "/ClientConfig.json";
            if (File.Exists(clientConfigPath))
            {
                string clientConfigContent = File.ReadAllText(clientConfigPath);
                clientConfig = ClientConfig.CreateFromJson(clientConfigContent);
                return;
            }
        }

        // There is no bundled fallback here: clientConfig stays null and only an error is logged,
        // so later readers check it for null themselves.
        if (clientConfig == null)
        {
            LogUtils.LogError(string.Format("Failed to load ClientConfig at {0}", Application.streamingAssetsPath + "/ClientConfig.json"));
        }
    }

    /// <summary>
    /// The tag file is consumed when read. Its presence turns on restore mode for this launch only,
    /// and deleting it means the next start is normal unless SaveRestoreTag writes it again.
    /// </summary>
    public static void LoadRestoreTag()
    {
        if (restoreConfig != null)
        {
            return;
        }

        // Created before the path check so restoreConfig is non-null even when the persistent path
        // is empty, which also makes this method run only once.
        restoreConfig = new RestoreConfig();

        if (!string.IsNullOrEmpty(Application.persistentDataPath))
        {
            string recoverTagPath = Application.persistentDataPath + "/recoverTag.txt";
            if (File.Exists(recoverTagPath))
            {
                restoreConfig.needRestore = true;
                File.Delete(recoverTagPath);
            }
        }
    }

    public static void LoadVersion()
    {
        string path = Application.streamingAssetsPath + "/version.txt";
        if (System.IO.File.Exists(path))
        {
            fullVersion = System.IO.File.ReadAllText(path);
        }
        // A missing or empty file falls back to InvalidVersion. The text is not trimmed here;
        // ParseVersion deals with surrounding whitespace later.
        if (fullVersion == null || fullVersion == string.Empty)
        {
            fullVersion = InvalidVersion;
        }

		UpdateGlobalVariables.versionText = "Cập nhật phiên bản " + fullVersion;
    }

    /// <summary>
    /// Returns the first interface that is up and has a non-empty physical address string. It
    /// returns null when no interface matches or when enumeration throws.
    /// </summary>
    static string GetMacAddress()
    {
        try
        {
            foreach (System.Net.NetworkInformation.NetworkInterface adapter in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != System.Net.NetworkInformation.OperationalStatus.Up)
                {
                    continue;
                }
                System.Net.NetworkInformation.PhysicalAddress address = adapter.GetPhysicalAddress();
                if (address != null && !string.IsNullOrEmpty(address.ToString()))
                {
                    return address.ToString();
                }
            }
        }
        catch
        {
            return null;
        }

        return null;
    }

    /// <summary>
    /// Picks a staged-rollout bucket. Config flags decide outright when present; otherwise the hash
    /// of device id, MAC and content name is reduced to 0–99. For example, if hashCode % 100 is
    /// -37, Abs gives 37, which qualifies at a percentage of 50 but not at 30. A percentage of 0
    /// admits nobody and 100 admits everyone.
    /// </summary>
    void CheckXVersionQualification()
    {
        if (clientConfig == null)
        {
            xversionQSGameQualified = false;
            return;
        }

        if (!clientConfig.HasXVersionQSGame)
        {
            xversionQSGameQualified = false;
            return;
        }
        
        if (clientConfig.AlwaysHasXVersionQualification)
        {
            xversionQSGameQualified = true;
            return;
        }

        string deviceId = SystemInfo.deviceUniqueIdentifier;
        // The literal "n/a" is treated as having no identifier, and the machine is then left
        // unqualified.
        if (deviceId == "n/a")
        {
            LogUtils.LogError("Failed to get deviceUniqueIdentifier");
            xversionQSGameQualified = false;
            return;
        }

        string macAddress = GetMacAddress();
        if (string.IsNullOrEmpty(macAddress))
        {
            LogUtils.LogError("Failed to get mac address");
            // With this fixed placeholder MAC, the bucket depends only on the device id and the
            // content name.
            macAddress = "000000000000";
        }

        // Changing XVersionContentHashName changes the hashed tuple and so reshuffles which
        // machines fall inside the percentage.
        string contentHashName = string.IsNullOrEmpty(clientConfig.XVersionContentHashName) ? "Default" : clientConfig.XVersionContentHashName;

        int hashCode = new System.Tuple<string, string, string>(deviceId, macAddress, contentHashName).GetHashCode();

        xversionQSGameQualified = System.Math.Abs(hashCode % 100) < clientConfig.XVersionQualificationPercentage;
        LogUtils.LogNormalEvent(string.Format("CheckXVersionQualification {0}: [{1}, {2}, {3}] hash to {4} XVersionQualificationPercentage {5}", xversionQSGameQualified, deviceId, macAddress, contentHashName, hashCode, clientConfig.XVersionQualificationPercentage));
    }

    /// <summary>
    /// Writes or removes the tag that LoadRestoreTag consumes on the next start; nothing happens
    /// when the file already matches the requested state.
    /// </summary>
    public static void SaveRestoreTag(bool needRestore)
    {
        if (!string.IsNullOrEmpty(Application.persistentDataPath))
        {
            string recoverTagPath = Application.persistentDataPath + "/recoverTag.txt";

            bool isFileExist = File.Exists(recoverTagPath);
            if(needRestore && !isFileExist)
            {
                // File.Create returns an open stream, which is closed at once so the file is not
                // held open.
                File.Create(recoverTagPath).Close();
            }
            else if(!needRestore && isFileExist)
            {
                File.Delete(recoverTagPath);
            }
        }
    }

	/// <summary>
	/// Set by StartUpdate. It is cleared after the self-update check fails, after a package fails,
	/// or after all packages finish; on the self-update prompt path it stays set until the
	/// application quits.
	/// </summary>
	static bool _updating = false;
	public static bool IsUpdating {
		get {
			return _updating;
		}
	}
    
    /// <summary>
    /// Write-only, and must be assigned before StartUpdate, which calls versionPanel.HideLoading
    /// without a null check.
    /// </summary>
    public VersionPanel VersionPanel
    {
        set { versionPanel = value; }
    }
    public static string GetFullVersion() {
		return fullVersion;
	}

	public static Version GetApkVersion() {
		// Reading ApkVersion fills the apkVersion cache as a side effect; the local itself is not
		// used.
		string ApkVersion = UpdateManager.ApkVersion;
		return apkVersion;
	}

	/// <summary>
	/// Parses fullVersion on first access and caches the result, so later reads return the cached
	/// value.
	/// </summary>
	public static string ApkVersion {
		get {
			if (apkVersion != null) {
				return apkVersion.ToString();
			}
			apkVersion = new Version();
			apkVersion.ReadFromString(UpdateManager.GetFullVersion());
			return apkVersion.ToString();
		}
	}
	public static string ApkBuildVersion {
		get {
			string[] parts = ApkVersion.Split('.');
			return string.Format ("{0}.{1}.{2}({3})", parts[0], parts[1], parts[2], parts[3]);
		}
	}

    /// <summary>
    /// Like the other Show methods, this hides the loading indicator first and does nothing if the
    /// panel or its sub-panel is unset.
    /// </summary>
    public void ShowConfirm(string titleText, string messageText, System.Action onConfirm, System.Action onCancel, string confirmText, string cancelText)
    {
        HideLoading();
        if (versionPanel && versionPanel.confirmPanel)
        {
            versionPanel.confirmPanel.Show(titleText, messageText, onConfirm, onCancel, confirmText, cancelText);
            return;
        }
    }

    public void CloseConfirm()
    {
        if (versionPanel && versionPanel.confirmPanel)
        {
            versionPanel.confirmPanel.Close();
            return;
        }
    }

    public void HideLoading()
    {
        if (versionPanel)
        {
            versionPanel.HideLoading();
            return;
        }
    }

    public void ShowUpdate(string titleText, string messageText, System.Action onConfirm, System.Action onCancel, string confirmText, string cancelText)
    {
        HideLoading();
        if (versionPanel && versionPanel.updatePanel)
        {
            versionPanel.updatePanel.Show(titleText, messageText, onConfirm, onCancel, confirmText, cancelText);
            return;
        }
    }

    public void ShowAlert(string messageText, System.Action onConfirm, string confirmText)
    {
        HideLoading();
        if (versionPanel && versionPanel.alertPanel)
        {
            versionPanel.alertPanel.Show(messageText, onConfirm, confirmText);
            return;
        }
    }

    public void ShowSelfUpdate(string titleText, string messageText, System.Action onConfirm, System.Action onCancel, string confirmText, string cancelText)
    {
        HideLoading();
        if (versionPanel && versionPanel.selfUpdatePanel)
        {
            versionPanel.selfUpdatePanel.Show(titleText, messageText, onConfirm, onCancel, confirmText, cancelText);
            return;
        }
    }

    public void ShowXVersionQSGame(string diffDesc, string choiceLeftText, string choiceRightText, System.Action onSelectLeft, System.Action onSelectRight)
    {
        HideLoading();
        if (versionPanel && versionPanel.xversionQSGamePanel)
        {
            versionPanel.xversionQSGamePanel.Show(diffDesc, choiceLeftText, choiceRightText, onSelectLeft, onSelectRight);
            return;
        }
    }

	/// <summary>
	/// Blocks the calling coroutine until the alert's confirm callback sets isCancelled. The flag
	/// is reset first so that a true value left by an earlier dialog cannot end the wait at once.
	/// </summary>
	IEnumerator ShowErrorDialog()
	{
        HideLoading();
		UpdateGlobalVariables.isCancelled = false;
		ShowAlert (UpdateGlobalVariables.errorText, delegate {
			UpdateGlobalVariables.isCancelled = true;
		}, "Xác nhận");
		
		while(!UpdateGlobalVariables.isCancelled)
			yield return null;
	}

    /// <summary>
    /// Runs one package job on a fresh PufferRestoreMgr: init, then restore when needRestore is
    /// set, then download, then build the file list. Each step runs only if the previous step
    /// reported its success state. Callers read UpdateGlobalVariables.errorCode afterwards, so it
    /// is cleared here first to keep one job's error from leaking into the next.
    /// </summary>
    IEnumerator StartPufferRestore(string url, uint id, string pufferFolderName, string pufferDisplayName, bool needRestore)
    {
        LogUtils.LogNormalEvent(string.Format(">>>>>>>>>>>>>>>>>>>>>>>>> Start {0} job", pufferFolderName));

        UpdateGlobalVariables.errorText = string.Empty;
        UpdateGlobalVariables.errorCode = 0;

        PufferRestoreMgr pufferRestore = gameObject.AddComponent<PufferRestoreMgr>();
        if (pufferRestore.InitParams(url, id, pufferFolderName, pufferDisplayName, needRestore))
        {
            //下载初始化
            yield return StartCoroutine(pufferRestore.InitPufferResourceProgress());
            if (pufferRestore.resourceFinalState.finalState == PufferRestoreMgr.PufferResourceState.eInitSuccess)
            {
                if (needRestore)
                {
                    yield return StartCoroutine(pufferRestore.RestorePufferResourceProgress());
                    if (pufferRestore.resourceFinalState.finalState == PufferRestoreMgr.PufferResourceState.eRestoreSuccess)
                    {
                        yield return StartCoroutine(pufferRestore.DownloadPufferResourceProgress());
                        if (pufferRestore.resourceFinalState.finalState == PufferRestoreMgr.PufferResourceState.eDownloadSuccess)
                        {
                            pufferRestore.BuildFileList();
                        }
                    }
                }
                else
                {
                    yield return StartCoroutine(pufferRestore.DownloadPufferResourceProgress());
                    if (pufferRestore.resourceFinalState.finalState == PufferRestoreMgr.PufferResourceState.eDownloadSuccess)
                    {
                        pufferRestore.BuildFileList();
                    }
                }
            }
        }

        LogUtils.LogNormalEvent(string.Format("{0} Download {1}", pufferFolderName, pufferRestore.resourceFinalState.finalState));
        PufferRestoreMgr.ResourceDownloadResult result = pufferRestore.resourceFinalState;
        // The counts are added even when the job stopped early, whatever values the failed job
        // left in them.
        gameResourceUpgradeCount += (result.fileMd5AddCount + result.fileMd5DeleteCount + result.fileMd5UpdateCount);

        // Destroy takes effect later, and Unity's overloaded null check becomes true only after
        // that, so the wait ensures the component is gone before the next job adds its own.
        Destroy(pufferRestore);
        yield return new WaitWhile(() => { return pufferRestore != null; });

        LogUtils.LogNormalEvent(string.Format(">>>>>>>>>>>>>>>>>>>>>>>>> End {0} job", pufferFolderName));
    }

    public void InitSDK()
    {
        // A failed SDK init is only logged; the update flow still runs.
        GCloud.InitializeInfo initInfo = new GCloud.InitializeInfo(kGameID, kGameKey);
        LogUtils.LogNormalEvent("Init GCloud SDK");
        GCloud.Result ret = GCloud.IGCloud.Instance.Initialize(initInfo);
        SetLogPriority(1);
        if (ret != GCloud.Result.Success)
        {
            LogUtils.LogError(ret.Reason);
        }
    }

    public static void SetLogPriority(int v)
    {
        // Routes SDK log output through GCloudLogHandler into LogUtils at the given priority.
        GCloud.IGCloud.Instance.SetLogger((GCloud.LogPriority)v, GCloudLogHandler);
    }

    public static void GCloudLogHandler(GCloud.LogPriority pri, string msg)
    {
        LogUtils.LogNormalEvent(msg);
    }

    public void StartUpdate() 
	{
		// Guards against starting a second MainProgress while one is running.
		if (_updating) 
		{
			return;
		}
		_updating = true;
		versionPanel.HideLoading();
		StartCoroutine(MainProgress());
	}
	
	IEnumerator MainProgress()
	{
		//是否需要恢复
        bool needRestore = restoreConfig != null && restoreConfig.needRestore;

        // When TestSystemManager reports the version as frozen, the self-update step is skipped
        // and the resource packages still update.
        if(!Singleton<TestSystemManager>.Instance.IsWuxiaVersionFreezed)
        {
            yield return StartCoroutine(SelfUpdateProgress(needRestore));
        }

        // Only a newer self-update version sets skipGameResourceUpdate; a failed self-update check
        // still falls through to the resource update.
        if (!skipGameResourceUpdate)
        {
			if(xversionQSGameQualified)
			{
				// The iterator is yielded directly, so Unity runs it as a nested coroutine and
				// MainProgress waits for the player's choice.
				yield return this.XVersionSelectProgress();
			}

            yield return StartCoroutine(UpdateGamePufferResources (needRestore));
        }
	}

    IEnumerator SelfUpdateProgress(bool needRestore)
    {
        if (ServerConfig.SelfUpdatePufferId != 0)
        {
            yield return StartCoroutine(StartPufferRestore(ServerConfig.PufferURL, ServerConfig.SelfUpdatePufferId, selfUpdatePufferFolderName, "Nhắc nhở cập nhật", needRestore));
        }
        else
        {
            LogUtils.LogError(string.Format("Invalid self update puffer id config {0}", ServerConfig.SelfUpdatePufferId));
        }

        // A zero id counts as a failure even though no download was attempted.
        if (ServerConfig.SelfUpdatePufferId == 0 || UpdateGlobalVariables.errorCode != 0)
        {
            UpdateGlobalVariables.text = "Kiểm tra thông tin cập nhật thất bại";
            UpdateGlobalVariables.errorText = "Kiểm tra thông tin cập nhật thất bại";
            yield return StartCoroutine(ShowErrorDialog());
            _updating = false;
        }
        else
        {
            //Check Version and do self update
            yield return StartCoroutine(CheckVersionAndDoSelfUpdate());
        }
    }

	/// <summary>
	/// When clientConfig is null nothing happens and launchXVersionQSGame stays false. The left
	/// choice selects the alternate build and the right choice selects the normal one.
	/// </summary>
	IEnumerator XVersionSelectProgress()
	{
		if(clientConfig != null)
		{
			if(clientConfig.AlwaysLaunchXVersionWhenQualified)
			{
				this.launchXVersionQSGame = true;
			}
			else
			{
				bool xversionPanelSelected = false;
				this.ShowXVersionQSGame(clientConfig.VersionDifferenceDesc, clientConfig.XVersionDesc, clientConfig.NormalVersionDesc,
					() => {
						xversionPanelSelected = true;
						this.launchXVersionQSGame = true;
					},
					() => {
						xversionPanelSelected = true;
						this.launchXVersionQSGame = false;
					});
				
				yield return new WaitWhile(() => {
					return !xversionPanelSelected;
				});
			}
		}
	}

    /// <summary>
    /// Compares two files by hashing their contents and comparing the hex strings. It returns false
    /// if either file is missing and true at once for the same path.
    /// </summary>
    bool CompareFileExEx(string firstFile, string secondFile)
    {
        //检查文件是否存在，如果文件不存在则返回false
        if (!File.Exists(firstFile) || !File.Exists(secondFile))
        {
            return false;
        }
		
        if (firstFile == secondFile)
        {
            return true;
        }

        using (System.Security.Cryptography.HashAlgorithm hashAlgorithm = System.Security.Cryptography.HashAlgorithm.Create())
        {
            using (System.IO.FileStream fs1 = new System.IO.FileStream(firstFile, System.IO.FileMode.Open, System.IO.FileAccess.Read), fs2 = new System.IO.FileStream(secondFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                byte[] hashBytes1 = hashAlgorithm.ComputeHash(fs1);
                byte[] hashBytes2 = hashAlgorithm.ComputeHash(fs2);

                string str1 = System.BitConverter.ToString(hashBytes1);
                string str2 = System.BitConverter.ToString(hashBytes2);

                return str1 == str2;
            }
        }
    }


    /// <summary>
    /// Processes packages strictly in order. Index i downloads into folder "Puffer" + (i+1), so
    /// PufferIds[4] fills Puffer5, the folder holding the game.
    /// </summary>
    IEnumerator UpdateGamePufferResources(bool needRestore)
	{
        LogUtils.LogNormalEvent(string.Format("Start UpdateAllPufferResources needRestore={0}", needRestore));

        int pufferCount = ServerConfig.PufferIds.Count;
        for(int i = 0; i < pufferCount; ++i) 
		{
            uint resourceIndex = (uint)i + 1;
			string pufferFolder = "Puffer" + resourceIndex;
            string pufferName = string.Format("Gói dữ liệu {0}/{1}", resourceIndex, pufferCount);
            yield return StartCoroutine(StartPufferRestore(ServerConfig.PufferURL, ServerConfig.PufferIds[i], pufferFolder, pufferName, needRestore));
            // Stops at the first failed package. It shows the error, marks that a restart is
            // needed, and never launches the game.
            if (UpdateGlobalVariables.errorCode != 0)
			{
                if (resourceIndex == PreDownloadHintOverridePufferIdForTencentPcHelper)
                {
                    PreDownloadHintOverrideForTencentPcHelper();
                }
				yield return StartCoroutine (ShowErrorDialog ());
				_updating = false;
                UpdateGlobalVariables.needRestart = true;
				yield break;
			}
		}
        _updating = false;
        //更新服务器和客户端的版本号文件
        string srcFile  = Application.streamingAssetsPath + @"/../../Puffer5/bin/pc/qsgame_Data/StreamingAssets/version.txt";
        string destFile = Application.streamingAssetsPath + @"/../../Puffer5/bin/pc/qsgame_Data/StreamingAssets/version.dat";
        if (!CompareFileExEx(srcFile, destFile))
        {

            string hotfixPath = Application.streamingAssetsPath + @"/../../Puffer5/bin/pc/qsgame_Data/StreamingAssets/hotfix";
            if (Directory.Exists(hotfixPath))
            {
                UpdateZip.DeleteFileByDirectory(new DirectoryInfo(hotfixPath));
            }

            if (File.Exists(srcFile))
            {
                File.Copy(srcFile ,destFile, true);
            }
        }

        string errorMsg = string.Empty;
        string callstack = string.Empty;
        string zipFileName = Application.streamingAssetsPath + @"/../../Puffer5/bin/pc/qsgame_Data/StreamingAssets/AssetBundles/artdata/Audio/GeneratedSoundBanks/WindowsZip";
        string destPath = Application.streamingAssetsPath + @"/../../Puffer5/bin/pc/qsgame_Data/StreamingAssets/AssetBundles/artdata/Audio/GeneratedSoundBanks/Windows";
        // The unzip runs on a worker thread so that frames keep running while the coroutine polls
        // IsAlive. Exceptions are captured into locals because they would not otherwise reach this
        // coroutine.
        System.Threading.Thread unzipThread = new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                try
                {
                    TryUnzip(zipFileName, destPath);
                }
                catch(System.Exception e)
                {
                    errorMsg = e.Message;
                    callstack = e.StackTrace;
                }
            }));
        unzipThread.Start();

        while (unzipThread.IsAlive)
        {
            yield return null;
        }
        // An unzip error is shown to the player, but after it is acknowledged the game is still
        // launched.
        if (errorMsg.Length > 0)
        {
            LogUtils.LogError("Unzip Error " + callstack + "\n" + errorMsg);
            UpdateGlobalVariables.errorText = errorMsg;
            yield return StartCoroutine(ShowErrorDialog());
        }

        // The launcher exits right after starting the game process.
        StartGame();
        Application.Quit();
    }

    int[] ParseVersion(string versionStr)
    {
        if (versionStr == null || versionStr == string.Empty)
        {
            return null;
        }
        string versionStrTrimSpace = versionStr.Trim(' ');
        if (versionStrTrimSpace == string.Empty)
        {
            return null;
        }

        string[] segments = versionStrTrimSpace.Split('.');
        if (segments.Length != VersionSegCount)
        {
            return null;
        }

        int[] result = new int[VersionSegCount];
        for (int i = 0; i < VersionSegCount; i++)
        {
            if (segments[i] == string.Empty)
            {
                return null;
            }
            if (!int.TryParse(segments[i], out result[i]))
            {
                return null;
            }
        }

        return result;
    }
    
    bool CheckSelfUpdateVersion(string localVersion, string latestVersion)
    {
        int[] localVersionInt = ParseVersion(localVersion);
        if (localVersionInt == null)
        {
            return false;
        }

        int[] latestVersionInt = ParseVersion(latestVersion);
        if (latestVersionInt == null)
        {
            return false;
        }

        if (System.Array.TrueForAll(localVersionInt, value => { return value == 0; }))
        {
            return false;
        }

        if (System.Array.TrueForAll(latestVersionInt, value => { return value == 0; }))
        {
            return false;
        }

        for (int i = 0; i < VersionSegCount; ++i)
        {
            if (localVersionInt[i] < latestVersionInt[i])
            {
                return true;
            }
            else if (localVersionInt[i] > latestVersionInt[i])
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// If the config file is absent, nothing happens and the resource update proceeds. A newer
    /// version brings up a prompt; either answer quits the launcher, and confirming first starts
    /// the installer.
    /// </summary>
    IEnumerator CheckVersionAndDoSelfUpdate()
    {
        string path = GetPufferDownloadPath() + Path.DirectorySeparatorChar + selfUpdateConfigPath;
        if (File.Exists(path))
        {
            string jsonText = File.ReadAllText(path);
            SelfUpdateConfig config = SelfUpdateConfig.CreateFromJson(jsonText);
            string latestVersion = config.version;
            string exeName = config.exename;

            string localVersion = UpdateManager.GetFullVersion();

            LogUtils.LogNormalEvent(string.Format("Compare version result: Local version [{0}], Latest version [{1}], exe [{2}]", localVersion, latestVersion, exeName));

            if (CheckSelfUpdateVersion(localVersion, latestVersion))
            {
                skipGameResourceUpdate = true;
                bool selfUpdateSelected = false;
                bool confirmDoSelfUpdate = false;
                string selfUpdateHintText = string.Format("Cần cài đặt chương trình cập nhật của phiên bản mới nhất, tiếp tục không? \n\nPhiên bản hiện tại {0}\nPhiên bản mới nhất {1}", localVersion, latestVersion);
                ShowSelfUpdate("Nhắc nhở cập nhật", selfUpdateHintText,
                                    () => {
                                        selfUpdateSelected = true;
                                        confirmDoSelfUpdate = true;
                                    },
                                    () => {
                                        selfUpdateSelected = true;
                                        confirmDoSelfUpdate = false;
                                    },
                                    "Xác nhận", "Hủy bỏ");

                yield return new WaitWhile(() => { return !selfUpdateSelected; });
                if (confirmDoSelfUpdate)
                {
                    LogUtils.LogNormalEvent(string.Format("Now launch self update progress {0}", exeName));
                    // The relative path uses Windows separators and is joined under the download
                    // root by StartInstaller.
                    StartInstaller(@"SelfUpdate\bin\" + exeName);
                }
                Application.Quit();
            }
        }
    }

    /// <summary>
    /// Returns false when Process.Start throws; with UseShellExecute set, the operating system
    /// shell opens the file.
    /// </summary>
    bool StartInstaller(string installerRelativePath)
    {
        string installerPath = GetPufferDownloadPath() + Path.DirectorySeparatorChar + installerRelativePath;

        LogUtils.LogNormalEvent(string.Format("Launch command: {0}", installerPath));
        try
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = installerPath,
                CreateNoWindow = false,
                UseShellExecute = true
            });
        }
        catch (System.ComponentModel.Win32Exception we)
        {
            LogUtils.LogError(string.Format("Win32Exception: errorCode {0} message {1}", we.ErrorCode, we.Message));
            return false;
        }
        catch (System.Exception e)
        {
            LogUtils.LogError(string.Format("Exception: message {0}", e.Message));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Uses the alternate build only when the machine qualified, that build was chosen, and both
    /// configured paths exist. Otherwise it logs the problem and launches the default executable
    /// from gameRelativeWorkingDir.
    /// </summary>
    void StartGame()
    {
        string workingDir = GetPufferDownloadPath() + Path.DirectorySeparatorChar + gameRelativeWorkingDir;
        string gamePath = workingDir + Path.DirectorySeparatorChar + gameExecutableName;
        if (xversionQSGameQualified && launchXVersionQSGame && clientConfig != null && !string.IsNullOrEmpty(clientConfig.XVersionExecutableDir))
        {
            string xversionWorkingDir = GetPufferDownloadPath() + Path.DirectorySeparatorChar + clientConfig.XVersionWorkingDir;
            string xversionExecutableDir = GetPufferDownloadPath() + Path.DirectorySeparatorChar + clientConfig.XVersionExecutableDir;
            // XVersionExecutableDir is tested with File.Exists, so it must name the executable
            // file itself.
            if (Directory.Exists(xversionWorkingDir) && File.Exists(xversionExecutableDir))
            {
                workingDir = xversionWorkingDir;
                gamePath = xversionExecutableDir;
            }
            else
            {
                LogUtils.LogError(string.Format("Try launch xversion game error: \n \t\t\t XVersionWorkingDir [{0}] \n \t\t\t XVersionExecutableDir [{1}]", clientConfig.XVersionWorkingDir, clientConfig.XVersionExecutableDir));
            }
        }

        LogUtils.LogNormalEvent(string.Format("Launching [{0}] with working dir [{1}]", gamePath, workingDir));
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
        {
            FileName = gamePath,
            WorkingDirectory = workingDir,
            CreateNoWindow = false,
            UseShellExecute = true
        });
    }

    private void TryUnzip(string zipFileName, string destPath)
    {
        UpdateZip.StartUnzip(zipFileName, destPath);
    }

    /// <summary>
    /// Only replaces the error text when the PreDownload marker exists and the NoPreDownload marker
    /// does not; both markers are looked up in streaming assets.
    /// </summary>
    private void PreDownloadHintOverrideForTencentPcHelper()
    {
        string fileNoPreDownload = Application.streamingAssetsPath + Path.DirectorySeparatorChar + "NoPreDownload";
        if (File.Exists(fileNoPreDownload))
        {
            return;
        }

        string filePreDownload = Application.streamingAssetsPath + Path.DirectorySeparatorChar + "PreDownload";
        if (File.Exists(filePreDownload))
        {
            UpdateGlobalVariables.errorText = "Bạn đã hoàn tất nhiệm vụ tải dữ liệu, có thể tạm đóng trò chơi, chờ chính thức mở cửa";
        }
    }
}
