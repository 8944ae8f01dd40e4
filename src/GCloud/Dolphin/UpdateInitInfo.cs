/*
 * Plain settings holders for updating and downloading: archive access details, partial-patch
 * options and the main update configuration. None of them has behavior, and every default comes
 * from a field initializer. UpdateInitInfo nests its own QtsUpdateInfo and two maps.
 */
using System;
using System.Collections.Generic;

namespace GCloud.Dolphin
{
	public class DataIFSInitInfo
	{
		public bool isHasPwd;
		public string password;
		public ulong ifsFileSize;
		public string ifspath;
		public string ifsname;
	}


	public class QtsUpdateInfo
	{
		public bool useDolphinQts = false;
		public Int32 qtsUpdateMode = 1;
		/// <summary>
		/// Stays null unless set, so any code that reads it must handle null.
		/// </summary>
		public Dictionary<int, string> subpatchInfo = null;
	}


	public class UpdateInitInfo
	{
		public string gameUpdateUrl;
		public string versionUrl;

		/// <summary>
		/// userId and worldId start as empty strings, not null.
		/// </summary>
		public string userId = String.Empty;
		public string worldId = String.Empty;
		public uint updateChannelId;
		public bool grayUpdate;
		public bool getChannelConfig;
		public bool getRegionid;
		public bool mCreateDiffFilelist;
		public bool mEnableIOSBgDownload;
		public bool enableCDNGetVersion;
		public bool enableSNI;
		public bool bFirst_source_in_apk = true;
        public UpdateInitType updateInitType = UpdateInitType.UpdateInitType_Normal;
        public bool bObb_type = true;
		public bool bNoticeExtract = false;
		public string mNeedExtractList = String.Empty;
		public bool m_append_source_action = true;
		public bool mEnableApkDiffUpdate = true;
		public string sdCardPath = String.Empty;
		public bool isSkipVersionServer = false;
		public string cdnVersionUrl = "https://default.url.com";
		public VersionUpdateMode versionGetMode = VersionUpdateMode.UpdateVersionConnectNormal;
		public MergeFilelistType mergeFilelistType = MergeFilelistType.NormalNotMergeRes;
		/// <summary>
		/// Each UpdateInitInfo gets its own instance, starting with useDolphinQts false and
		/// qtsUpdateMode 1.
		/// </summary>
		public QtsUpdateInfo qtsUpdateInfo = new QtsUpdateInfo();

		/// <summary>
		/// Both maps start empty, not null, so entries can be added straight away.
		/// </summary>
		public Dictionary<string, IntPtr> funDic = new Dictionary<string, System.IntPtr>();

		public Dictionary<string, UInt32> downloadConfigDic = new Dictionary<string, UInt32>();

		/// <summary>
		/// Defaults are 6 tasks, 3 per task, and a single concurrent stream.
		/// </summary>
		public UInt32 maxDLTask = 6;
		public UInt32 maxDLPerTask = 3;
		/// <summary>
		/// 256 * 1024 = 262144 bytes.
		/// </summary>
		public UInt32 minDLGapSize = 256 * 1024; //默认设置成256K
		public UInt32 maxConcurrentStreams = 1;
		public int connectorType = 1;
		public DolphinImpType dolphinType = DolphinImpType.NormalDolphin;
		public DolphinDownloadEngineType dolphinDownloadEngineType = DolphinDownloadEngineType.NormalCurl;
	}
}
