/*
 * Drives one resource package through the Puffer download manager from Unity coroutines:
 * InitParams builds the configuration and obtains the manager, then InitPufferResourceProgress,
 * RestorePufferResourceProgress and DownloadPufferResourceProgress each start manager work and
 * yield until a state object changes. The IPufferCallBack methods do not change that state
 * directly; they queue lambdas on GcloudCallbacksQueueManager, and the coroutines' WaitWhile
 * checks see the change only after the queue runs them. Batch tasks are tracked in two
 * dictionaries keyed by task id, so one batch callback can update the right waiting coroutine.
 * Progress and error text for the UI go to the static fields of UpdateGlobalVariables. Update must
 * run every frame to pump the manager, and OnDestroy releases it.
 */
using GCloud.Puffer;
using Managers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;

public class PufferRestoreMgr : MonoBehaviour, IPufferCallBack
{
    /// <summary>
    /// Outcome of the most recent stage. Each stage coroutine writes its own success or failure
    /// value into resourceFinalState.finalState, replacing the value from the stage before.
    /// </summary>
    public enum PufferResourceState
    {
        /// <summary>
        /// 初始化失败
        /// </summary>
        eInitFailed = 0,
        /// <summary>
        /// 初始化成功
        /// </summary>
        eInitSuccess,
        /// <summary>
        /// 资源还原失败
        /// </summary>
        eRestoreFailed,
        /// <summary>
        /// 资源还原成功
        /// </summary>
        eRestoreSuccess,
        /// <summary>
        /// 资源下载失败
        /// </summary>
        eDownloadFailed,
        /// <summary>
        /// 资源下载成功
        /// </summary>
        eDownloadSuccess
    }

    /// <summary>
    /// Init-time summary. The four counters are raised by OnPufferFileListItem, one per listed file
    /// status, and are logged once init succeeds.
    /// </summary>
    public class ResourceDownloadResult
    {
        public PufferResourceState finalState = PufferResourceState.eInitFailed;
        public uint fileMd5DeleteCount = 0;
        public uint fileMd5UpdateCount = 0;
        public uint fileMd5AddCount = 0;
        //本地文件和服务器一致
        public uint fileMd5NotChangeOrNoLocalEifsCache = 0;
    }
    /// <summary>
    /// Shared between InitPufferResourceProgress and the queued OnInitReturn lambda: the coroutine
    /// sets eWaiting and blocks, and the callback sets eSuccess or eFailed together with the error
    /// code.
    /// </summary>
    TaskSimpleResult initState = new TaskSimpleResult();
    /// <summary>
    /// Task id to result for restore batches. OnDownloadBatchReturn looks ids up here after
    /// downloadBatches, and OnDownloadBatchProgress uses membership here to label the progress text
    /// as a repair rather than a download.
    /// </summary>
    Dictionary<ulong, DownloadBatchResult> restoreBatches = new Dictionary<ulong, DownloadBatchResult>();
    Dictionary<ulong, DownloadBatchResult> downloadBatches = new Dictionary<ulong, DownloadBatchResult>();
    public ResourceDownloadResult resourceFinalState = new ResourceDownloadResult();

    IPufferMgrInterface pufferMgr;
    PufferConfig pufferConfig;
    string resDirPath;
    string resourceFolderName;
    string resourceDisplayName;
    bool resourceNeedRestore;

    /// <summary>
    /// Set straight from OnDownloadBatchProgress rather than through the queue, and read by Update.
    /// Nothing in this class sets it back to false.
    /// </summary>
    bool needKillGameProcess = false;
    const int frameIntervalForKill = 60;
    /// <summary>
    /// Static, so every instance's Update adds to the same frame counter.
    /// </summary>
    static int frameCount = 0;

    /// <summary>
    /// Must run before any of the stage coroutines, because they dereference pufferMgr and
    /// pufferConfig. Returns false only when the factory yields no manager.
    /// </summary>
    public bool InitParams(string url, uint id, string folderName, string displayName, bool needRestore)
    {
        resourceDisplayName = displayName;
        resourceFolderName = folderName;
        resDirPath = UpdateManager.GetPufferDownloadPath() + Path.DirectorySeparatorChar + folderName;
        // Backslashes become forward slashes so that BuildFileList can strip its forward-slash
        // prefix from paths it has also normalized.
        resDirPath = resDirPath.Replace("\\", "/");
        resourceNeedRestore = needRestore;

        pufferConfig = new PufferConfig();
        pufferConfig.resDir = resDirPath;
        pufferConfig.pufferProductId = id;
        pufferConfig.pufferServerUrl = url;
        pufferConfig.needFileRestore = needRestore; //恢复
        pufferConfig.maxDownTask = 10; // 最大下载任务数
        pufferConfig.maxDownloadsPerTask = 5; // 单个任务最大并行下载文件数
        // 1024 * 1024 * 1024 = 1073741824 bytes per second, which is still below int.MaxValue.
        pufferConfig.maxDownloadSpeed = 1024 * 1024 * 1024; // 最大下载速度，单位B/s

        pufferConfig.showFileList = ShowCurrentFileListType.Puffer_ShowCurrentFileList_None;
        pufferConfig.pufferGameId = 0L; // GAME_ID_PLACEHOLDER
        pufferConfig.connectorType = 2;
        // The factory has to create the manager before GetPufferMgr can return it. OnDestroy
        // releases this same factory instance.
        PufferFactory.GetInstance().CreatePufferMgr();
        pufferMgr = PufferFactory.GetInstance().GetPufferMgr();
        if (pufferMgr == null) return false;
        return true;
    }

    #region 主流程

    const int InitResMaxRetryCount = 3;
    const int InitResRetryDelaySeconds = 1;
    /// <summary>
    /// Makes up to three attempts. A failure reported by the callback waits one second before the
    /// next try, while an immediate false from InitResManager moves to the next try at once. For
    /// example, callback failure, then immediate failure, then callback success leaves initState at
    /// eSuccess after the third pass. After the loop, the last state decides the outcome.
    /// </summary>
    public IEnumerator InitPufferResourceProgress()
    {
        for (int retry = 0; retry < InitResMaxRetryCount; retry++)
        {
            UpdateGlobalVariables.amount = 0;
            UpdateGlobalVariables.text = string.Format("Đang khởi tạo {0} (0%)", resourceDisplayName);

            LogUtils.LogNormalEvent(string.Format("{0} InitResManager No.{1} try...", resourceFolderName, retry + 1));
            var startRes = pufferMgr.InitResManager(pufferConfig, this);
            if (startRes)
            {
                // The state must be eWaiting before yielding, otherwise a state left over from an
                // earlier attempt would end the wait at once.
                initState.state = State.eWaiting;
                yield return new WaitWhile(() =>
                {
                    return initState.state == State.eWaiting;
                });

                if (initState.state == State.eFailed)
                {
                    LogUtils.LogNormalEvent(string.Format("{0} Init No.{1} try progressively failed", resourceFolderName, retry + 1));
                    yield return new WaitForSeconds(InitResRetryDelaySeconds);
                    continue;
                }
                else if (initState.state == State.eSuccess)
                {
                    break;
                }
            }
            else
            {
                // No callback will come for this attempt, so the failure is recorded here so that
                // the final check sees it if this was the last try.
                initState.state = State.eFailed;
                LogUtils.LogError(string.Format("{0} Init No.{1} try Immediately failed", resourceFolderName, retry + 1));
            }
        }

        if (initState.state == State.eSuccess)
        {
            LogUtils.LogNormalEvent(string.Format("{0} Init success, FileNoUpgradeDownload {1} FileUpgradeAdded {2} FileUpgradeDelete {3} FileUpgradeUpdate {4}",
                resourceFolderName,
                resourceFinalState.fileMd5NotChangeOrNoLocalEifsCache,
                resourceFinalState.fileMd5AddCount,
                resourceFinalState.fileMd5DeleteCount,
                resourceFinalState.fileMd5UpdateCount));
            resourceFinalState.finalState = PufferResourceState.eInitSuccess;
        }
        else
        {
            LogUtils.LogError(string.Format("{0} Init failed", resourceFolderName));
            resourceFinalState.finalState = PufferResourceState.eInitFailed;
            // The error code shown comes from the last failed attempt. It stays 0 if every attempt
            // failed immediately without a callback.
            UpdateGlobalVariables.errorText = string.Format("{0} khởi tạo thất bại, mã lỗi {1}", resourceDisplayName, initState.errorCode);
            UpdateGlobalVariables.errorCode = initState.errorCode;
        }
    }

    /// <summary>
    /// Starts a restore task and waits for its batch result. If the task fails but reports specific
    /// failed files, it re-downloads only those files, up to DownloadBatchListMaxRetryCount times.
    /// A failure with no file list ends the stage without retries.
    /// </summary>
    public IEnumerator RestorePufferResourceProgress()
    {
        ulong currentTaskId = ulong.MaxValue;
        DownloadBatchResult currentTaskResult = null;
        TaskSimpleResult restoreResultState = new TaskSimpleResult();

        UpdateGlobalVariables.amount = 0;
        UpdateGlobalVariables.text = $"Đang sửa chữa {resourceDisplayName} (0%)";

        //restore
        LogUtils.LogNormalEvent(string.Format("{0} StartRestoreFiles", resourceFolderName));
        var restoreTaskId = pufferMgr.StartRestoreFiles(10);
        // ulong.MaxValue means no task was started, and that case is treated as a successful
        // restore with nothing to fix.
        if (restoreTaskId != ulong.MaxValue)
        {
            currentTaskId = restoreTaskId;
            currentTaskResult = new DownloadBatchResult(currentTaskId);
            // Registered before yielding so that OnDownloadBatchReturn can find this id when the
            // batch completes.
            restoreBatches.Add(currentTaskId, currentTaskResult);

            yield return new WaitWhile(() =>
            {
                return currentTaskResult.state == State.eWaiting;
            });
            if (currentTaskResult.state == State.eSuccess)
            {
                LogUtils.LogNormalEvent(string.Format("{0} Restore success, with files fixed", resourceFolderName));
                restoreResultState.state = State.eSuccess;
                restoreResultState.errorCode = currentTaskResult.errorCode;
            }
            else
            {
                LogUtils.LogNormalEvent(string.Format("{0} Restore download failed with {1} files failed", resourceFolderName, currentTaskResult.failedFileList.Count));
                pufferMgr.RemoveTask(currentTaskId);

                // With no file ids there is nothing to pass to DownloadBatchList, so the failure
                // is final.
                if (currentTaskResult.failedFileList.Count == 0)
                {
                    restoreResultState.state = State.eFailed;
                    restoreResultState.errorCode = currentTaskResult.errorCode;
                    UpdateGlobalVariables.errorText = $"{resourceDisplayName} tải xuống thất bại, không nhận được tệp, mã lỗi {currentTaskResult.errorCode}, thông tin {currentTaskResult.strRet}";
                    UpdateGlobalVariables.errorCode = currentTaskResult.errorCode;
                }
                else
                {
                    for (int retry = 0; retry < DownloadBatchListMaxRetryCount; retry++)
                    {
                        yield return new WaitForSeconds(DownloadBatchListRetryDelaySeconds);

                        LogUtils.LogNormalEvent(string.Format("{0} Restore try DownloadBatchList", resourceFolderName));
                        // The keys come from the previous attempt's result. Each retry therefore
                        // asks only for the files that failed last time, for example 7 failed
                        // files, then the 2 of them that failed again.
                        var lastFailedFiles = new List<ulong>(currentTaskResult.failedFileList.Keys);
                        currentTaskId = pufferMgr.DownloadBatchList(lastFailedFiles, true, 10);
                        // When no task id is returned, currentTaskResult still points to the
                        // previous failed result, so the wait below ends at once and the pass
                        // counts as another failure.
                        if (currentTaskId != ulong.MaxValue)
                        {
                            currentTaskResult = new DownloadBatchResult(currentTaskId);
                            restoreBatches.Add(currentTaskId, currentTaskResult);
                        }
                        yield return new WaitWhile(() =>
                        {
                            return currentTaskResult.state == State.eWaiting;
                        });

                        if (currentTaskResult.state == State.eFailed)
                        {
                            LogUtils.LogError(string.Format("{0} Restore DownloadBatchList No.{1} failed", resourceFolderName, retry));
                            pufferMgr.RemoveTask(currentTaskId);

                            restoreResultState.state = State.eFailed;
                            restoreResultState.errorCode = currentTaskResult.errorCode;
                            continue;
                        }
                        else
                        {
                            restoreResultState.state = State.eSuccess;
                            restoreResultState.errorCode = currentTaskResult.errorCode;
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            LogUtils.LogNormalEvent(string.Format("{0} Restore success, nothing to restore", resourceFolderName));
            restoreResultState.state = State.eSuccess;
            restoreResultState.errorCode = 0;
        }

        if (restoreResultState.state == State.eSuccess)
        {
            LogUtils.LogNormalEvent(string.Format("{0} Restore success", resourceFolderName));
            resourceFinalState.finalState = PufferResourceState.eRestoreSuccess;
        }
        else
        {
            LogUtils.LogError(string.Format("{0} Restore failed", resourceFolderName));
            resourceFinalState.finalState = PufferResourceState.eRestoreFailed;
            UpdateGlobalVariables.errorText = $"{resourceDisplayName} sửa chữa thất bại, mã lỗi {restoreResultState.errorCode}";
            UpdateGlobalVariables.errorCode = restoreResultState.errorCode;
        }
    }
    /// <summary>
    /// Five retries with a ten-second pause before each one, so the pauses alone add up to 50
    /// seconds when every retry fails.
    /// </summary>
    const int DownloadBatchListMaxRetryCount = 5;
    const int DownloadBatchListRetryDelaySeconds = 10;
    /// <summary>
    /// Downloads the "bin" directory as one batch, then retries individually failed files the same
    /// way the restore stage does. The final state is taken from whichever result object was
    /// checked last.
    /// </summary>
    public IEnumerator DownloadPufferResourceProgress()
    {
        ulong currentTaskId = ulong.MaxValue;
        DownloadBatchResult currentTaskResult = null;

        UpdateGlobalVariables.amount = 0;
        UpdateGlobalVariables.text = $"Đang tải xuống.{resourceDisplayName} (0%)";

        LogUtils.LogNormalEvent(string.Format("{0} start DownloadBatchDir", resourceFolderName));
        currentTaskId = pufferMgr.DownloadBatchDir("bin", true, false, 10);
        currentTaskResult = new DownloadBatchResult(currentTaskId);
        // The result is registered even when the id is ulong.MaxValue, so a failed start still has
        // an entry in downloadBatches.
        downloadBatches.Add(currentTaskId, currentTaskResult);
        if (currentTaskId == ulong.MaxValue)
        {
            // Marking the result failed here lets the wait below end at once. Its failed-file list
            // is empty, so no retries follow.
            currentTaskResult.state = State.eFailed;
            currentTaskResult.errorCode = uint.MaxValue;
        }

        yield return new WaitWhile(() =>
        {
            return currentTaskResult.state == State.eWaiting;
        });
        if (currentTaskResult.state == State.eFailed)
        {
            LogUtils.LogNormalEvent(string.Format("{0} DownloadBatchDir failed with {1} files failed", resourceFolderName, currentTaskResult.failedFileList.Count));
            pufferMgr.RemoveTask(currentTaskId);

            if (currentTaskResult.failedFileList.Count == 0)
            {
                UpdateGlobalVariables.errorText = $"{resourceDisplayName} tải xuống thất bại, không nhận được tệp, mã lỗi {currentTaskResult.errorCode}, thông tin {currentTaskResult.strRet}";
                UpdateGlobalVariables.errorCode = currentTaskResult.errorCode;
            }
            else
            {
                for (int retry = 0; retry < DownloadBatchListMaxRetryCount; retry++)
                {
                    yield return new WaitForSeconds(DownloadBatchListRetryDelaySeconds);

                    LogUtils.LogNormalEvent(string.Format("{0} try DownloadBatchList", resourceFolderName));
                    var lastFailedFiles = new List<ulong>(currentTaskResult.failedFileList.Keys);
                    currentTaskId = pufferMgr.DownloadBatchList(lastFailedFiles, true, 10);
                    if (currentTaskId != ulong.MaxValue)
                    {
                        currentTaskResult = new DownloadBatchResult(currentTaskId);
                        downloadBatches.Add(currentTaskId, currentTaskResult);
                    }
                    yield return new WaitWhile(() =>
                    {
                        return currentTaskResult.state == State.eWaiting;
                    });

                    if (currentTaskResult.state == State.eFailed)
                    {
                        LogUtils.LogError(string.Format("{0} DownloadBatchList No.{1} failed", resourceFolderName, retry));
                        pufferMgr.RemoveTask(currentTaskId);
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        // After the retries, this is the result of the last attempt, or of the first batch when no
        // retry ran.
        if (currentTaskResult.state == State.eSuccess)
        {
            resourceFinalState.finalState = PufferResourceState.eDownloadSuccess;
            LogUtils.LogNormalEvent(string.Format("{0} DownloadBatch success", resourceFolderName));
        }
        else
        {
            resourceFinalState.finalState = PufferResourceState.eDownloadFailed;
            LogUtils.LogError(string.Format("{0} DownloadBatch failed", resourceFolderName));
            UpdateGlobalVariables.errorText = $"{resourceDisplayName} tải xuống thất bại, mã lỗi {currentTaskResult.errorCode}, thông tin {currentTaskResult.strRet}";
            UpdateGlobalVariables.errorCode = currentTaskResult.errorCode;
        }
    }

    #endregion

#region 主流程依赖拆分

    /// <summary>
    /// Shared by the init and batch result holders. eNone is only an initial value; the coroutines
    /// wait only while the state is eWaiting.
    /// </summary>
    enum State
    {
        eNone = 0,
        eWaiting,
        eSuccess,
        eFailed
    }

    /// <summary>
    /// Holder for the init outcome, written by the queued OnInitReturn lambda.
    /// </summary>
    class TaskSimpleResult
    {
        public State state = State.eNone;
        public uint errorCode = 0;
    }

    /// <summary>
    /// A new instance starts in eWaiting, so a coroutine waiting on it blocks until
    /// OnDownloadBatchReturn delivers a PBT_BatchTask result for its id.
    /// </summary>
    class DownloadBatchResult
    {
        public struct FailedFileInfo
        {
            public ulong batchTaskId;
            public uint errorCode;
            public PufferBatchDownloadType batchType;
            public string strRet;
        }

        ulong batchTaskId = ulong.MaxValue;
        public State state = State.eWaiting;
        public uint errorCode = 0;
        public string strRet;
        /// <summary>
        /// Filled from PBT_FileTask callbacks. Its keys are the file ids passed to
        /// DownloadBatchList on retry.
        /// </summary>
        public Dictionary<ulong, FailedFileInfo> failedFileList = new Dictionary<ulong, FailedFileInfo>();

        public DownloadBatchResult(ulong taskId)
        {
            batchTaskId = taskId;
        }
    }

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Calls the manager's Update each frame. While needKillGameProcess is set, it also runs
    /// KillGameProcess once every 60 frames.
    /// </summary>
    void Update()
    {
        if (pufferMgr != null)
        {
            pufferMgr.Update();
        }
        if (needKillGameProcess)
        {
            frameCount++;
            if (frameCount >= frameIntervalForKill)
            {
                // The counter resets after each kill pass, so passes repeat every 60 frames for as
                // long as the flag stays set.
                frameCount = 0;
                KillGameProcess();
            }
        }
    }

    /// <summary>
    /// Uninitializes the manager and releases it through the same factory that created it in
    /// InitParams.
    /// </summary>
    void OnDestroy()
    {
        if (pufferMgr != null)
        {
            pufferMgr.UnInitResManager();
            PufferFactory.GetInstance().ReleasePufferMgr();
        }
    }

    #endregion

    #region IPufferCallback

    /// <summary>
    /// Logged immediately, then queued. The state change that ends the init wait happens only when
    /// the queue runs the lambda.
    /// </summary>
    public void OnInitReturn(bool isSuccess, uint errorCode)
    {
        LogUtils.LogDetailInfo(string.Format("[DebugPufferCallback] {0} OnInitReturn isSuccess {1} errorCode {2}", resourceFolderName, isSuccess, errorCode));
        Singleton<GcloudCallbacksQueueManager>.Instance.AddCallbackToQueue(() =>
        {
            LogUtils.LogNormalEvent(string.Format("{0} OnInitReturn result {1} errorCode {2}", resourceFolderName, isSuccess, errorCode));
            initState.state = isSuccess ? State.eSuccess : State.eFailed;
            initState.errorCode = errorCode;
        });
    }

    public void OnInitProgress(PufferInitStage stage, ulong nowSize, ulong totalSize)
    {
        LogUtils.LogDetailInfo(string.Format("[DebugPufferCallback] {0} OnInitProgress stage {1} nowSize {2} totalSize {3}", resourceFolderName, stage, nowSize, totalSize));
        Singleton<GcloudCallbacksQueueManager>.Instance.AddCallbackToQueue(() =>
        {
            string stageStr = string.Empty;
            switch (stage)
            {
                case PufferInitStage.PIS_Start:
                    stageStr = string.Empty;
                    break;
                case PufferInitStage.PIS_DownResSnapshot:
                    stageStr = $"Đang tải snapshot dữ liệu.";
                    break;
                case PufferInitStage.PIS_UpdateFileList:
                    stageStr = $"Đang cập nhật danh sách tệp.";
                    break;
                case PufferInitStage.PIS_GetResURL:
                    stageStr = $"Đang chuẩn bị địa chỉ tệp.";
                    break;
                case PufferInitStage.PIS_GETFILELIST:
                    stageStr = $"Đang nhận danh sách tệp.";
                    break;
            }

            // The fraction is computed in double, then stored as a float; for example 50 of 200
            // gives 0.25, shown as 25%. A totalSize of 0 gives 0 instead of dividing by zero.
            UpdateGlobalVariables.amount = totalSize == 0 ? 0 : (float)((double)nowSize / totalSize);
            UpdateGlobalVariables.text = $"Đang kiểm tra {resourceDisplayName} {stageStr} ({UpdateGlobalVariables.amount * 100:F0}%)";
        });
    }

    /// <summary>
    /// return下载
    /// </summary>
    /// <param name="taskId">下载任务ID</param>
    /// <param name="fileid">文件ID</param>
    /// <param name="isSuccess">结果</param>
    /// <param name="errorCode">错误码</param>
    public void OnDownloadReturn(ulong taskId, ulong fileid, bool isSuccess, uint errorCode)
    {
        // Only logs. Batch outcomes that the coroutines wait on arrive through
        // OnDownloadBatchReturn.
        LogUtils.LogDetailInfo(string.Format("[DebugPufferCallback] {0} OnDownloadReturn taskId {1} fileid {2} isSuccess {3} errorCode {4}", resourceFolderName, taskId, fileid, isSuccess, errorCode));
    }

    /// <summary>
    /// 下载进度回调
    /// </summary>
    /// <param name="taskId">任务ID</param>
    /// <param name="nowSize">当前进度</param>
    /// <param name="totalSize">下载文件大小</param>
    public void OnDownloadProgress(ulong taskId, ulong nowSize, ulong totalSize)
    {
        LogUtils.LogDetailInfo(string.Format("[DebugPufferCallback] {0} OnDownloadProgress taskId {1} nowSize {2} totalSize {3}", resourceFolderName, taskId, nowSize, totalSize));
    }

    /// <summary>
    /// return还原
    /// </summary>
    /// <param name="isSuccess">结果</param>
    /// <param name="errorCode">错误码</param>
    public void OnRestoreReturn(bool isSuccess, uint errorCode)
    {
        // Only logs. The restore coroutine waits on the batch result for its task id, not on this
        // callback.
        LogUtils.LogDetailInfo(string.Format("[DebugPufferCallback] {0} OnRestoreReturn isSuccess {1} errorCode {2}", resourceFolderName, isSuccess, errorCode));
    }

    /// <summary>
    /// 还原进度回调
    /// </summary>
    /// <param name="stage">阶段</param>
    /// <param name="nowSize">当前进度</param>
    /// <param name="totalSize">文件大小</param>
    public void OnRestoreProgress(PufferRestoreStage stage, ulong nowSize, ulong totalSize)
    {
        LogUtils.LogDetailInfo(string.Format("[DebugPufferCallback] {0} OnRestoreProgress stage {1} nowSize {2} totalSize {3}", resourceFolderName, stage, nowSize, totalSize));
        Singleton<GcloudCallbacksQueueManager>.Instance.AddCallbackToQueue(() =>
        {
            string stageStr = string.Empty;
            switch (stage)
            {
                case PufferRestoreStage.PIS_StartRestore:
                    stageStr = $"Bắt đầu kiểm tra dữ liệu tăng thêm.";
                    break;
                case PufferRestoreStage.PIS_LoadLocalFilelist:
                    stageStr = $"Đang tải tệp dữ liệu local.";
                    break;
                case PufferRestoreStage.PIS_CheckFilelistMd5:
                    stageStr = $"Đang kiểm tra MD5 tương ứng với tệp.";
                    break;
                case PufferRestoreStage.PIS_RestoreEnd:
                    stageStr = $"Đang chuẩn bị hoàn thành sửa chữa dữ liệu tăng thêm.";
                    break;
            }

            // For example, 300 of 1200 gives 0.25, and Mathf.Round shows 25%. Stage values not
            // listed in the switch leave the stage text empty.
            UpdateGlobalVariables.amount = totalSize == 0 ? 0 : (float)nowSize / totalSize;
            UpdateGlobalVariables.text = $"Đang quét {resourceDisplayName} {stageStr} ({Mathf.Round(UpdateGlobalVariables.amount * 100)}%)";
        });
    }

    /// <summary>
    /// Routes a batch event to the result object registered for its task id. PBT_BatchTask sets the
    /// overall state that ends a coroutine's wait, and PBT_FileTask records one file under its id.
    /// Events for unknown ids are logged and dropped.
    /// </summary>
    public void OnDownloadBatchReturn(ulong batchTaskId, ulong fileid, bool isSuccess, uint errorCode, PufferBatchDownloadType batchType, string strRet)
    {
        LogUtils.LogDetailInfo(string.Format("[DebugPufferCallback] {0} OnDownloadBatchReturn batchTaskId {1} fileid {2} isSuccess {3} errorCode {4} batchType {5} strRet {6}", resourceFolderName, batchTaskId, fileid, isSuccess, errorCode, batchType, strRet));
        Singleton<GcloudCallbacksQueueManager>.Instance.AddCallbackToQueue(() =>
        {
            LogUtils.LogNormalEvent(string.Format("{0} OnDownloadBatchReturn batchTaskId {1} fileid {2} result {3} errorCode {4} batchType {5} strRet {6}", resourceFolderName, batchTaskId, fileid, isSuccess, errorCode, batchType, strRet));
            DownloadBatchResult currentTaskResult = null;
            // downloadBatches is checked first, so an id present in both dictionaries resolves to
            // the download entry.
            if (downloadBatches.ContainsKey(batchTaskId))
            {
                currentTaskResult = downloadBatches[batchTaskId];
            }
            else if (restoreBatches.ContainsKey(batchTaskId))
            {
                currentTaskResult = restoreBatches[batchTaskId];
            }
            if (currentTaskResult == null)
            {
                LogUtils.LogNormalEvent(string.Format("{0} OnDownloadBatchReturn taskid {1} not match any download task", resourceFolderName, batchTaskId));
                return;
            }
            switch (batchType)
            {
                case PufferBatchDownloadType.PBT_BatchTask:
                    currentTaskResult.state = isSuccess ? State.eSuccess : State.eFailed;
                    currentTaskResult.errorCode = errorCode;
                    currentTaskResult.strRet = strRet;
                    break;
                case PufferBatchDownloadType.PBT_FileTask:
                    // ulong.MaxValue as a file id is skipped, so it never becomes a key that would
                    // be passed to DownloadBatchList.
                    if (fileid != ulong.MaxValue)
                    {
                        if (!currentTaskResult.failedFileList.ContainsKey(fileid))
                        {
                            currentTaskResult.failedFileList.Add(fileid, new DownloadBatchResult.FailedFileInfo());
                        }
                        // FailedFileInfo is a struct, so this is a copy, and it has to be written
                        // back below for the changes to be stored. A repeated file id keeps one
                        // entry, updated with the latest event.
                        DownloadBatchResult.FailedFileInfo failedInfo = currentTaskResult.failedFileList[fileid];
                        failedInfo.batchTaskId = batchTaskId;
                        failedInfo.errorCode = errorCode;
                        failedInfo.batchType = batchType;
                        failedInfo.strRet = strRet;
                        currentTaskResult.failedFileList[fileid] = failedInfo;
                    }
                    break;
                case PufferBatchDownloadType.PBT_FileTask_Retry:
                    // Retry events are ignored, so they change neither the state nor the failed
                    // list.
                    break;
            }
        });

    }

    public void OnDownloadBatchProgress(ulong batchTaskId, ulong nowSize, ulong totalSize)
    {
        LogUtils.LogDetailInfo(string.Format("[DebugPufferCallback] {0} OnDownloadBatchProgress batchTaskId {1} nowSize {2} totalSize {3}", resourceFolderName, batchTaskId, nowSize, totalSize));
        // Any progress report below the total sets the kill flag, and it happens outside the
        // queue.
        if (nowSize < totalSize)
        {
            needKillGameProcess = true;
        }
        Singleton<GcloudCallbacksQueueManager>.Instance.AddCallbackToQueue(() =>
        {
            UpdateGlobalVariables.amount = totalSize == 0 ? 0 : (float)nowSize / totalSize;

            // Bytes per second are converted to MB/s. Up to 1 MB/s the value is shown in KB/s, so
            // for example 524288 B/s becomes 0.5 MB/s and is displayed as 512.00 KB/s.
            double megabytesPerSecond = pufferMgr.GetCurrentSpeed() / 1024d / 1024d;
            string speedStr = megabytesPerSecond > 1 ? $"Tốc độ {(megabytesPerSecond):F2} MB/s" : $"Tốc độ {(megabytesPerSecond * 1024):F2} KB/s";
            string taskTypeDesc = restoreBatches.ContainsKey(batchTaskId) ? "Sửa chữa" : "Tải xuống";
            // nowSize is shown with two decimals, but totalSize / 1024 / 1024 is integer division
            // on ulong, so 5767168 bytes is shown as 5 MB.
            UpdateGlobalVariables.text = $"Đang {taskTypeDesc} {resourceDisplayName} [{nowSize / 1024f / 1024f:F2} MB/{totalSize / 1024 / 1024} MB] ({Mathf.Round(UpdateGlobalVariables.amount * 100)}%) {speedStr}";
        });
    }

    /// <summary>
    /// Counts each file-list status reported during init into resourceFinalState. Status values not
    /// listed in the switch are not counted.
    /// </summary>
    public void OnPufferFileListItem(string fileName, PufferFileListStatus st)
    {
        LogUtils.LogDetailInfo(string.Format("[DebugPufferCallback] {0} OnPufferFileListItem fileName {1} st {2}", resourceFolderName, fileName, st));
        Singleton<GcloudCallbacksQueueManager>.Instance.AddCallbackToQueue(() =>
        {
            switch (st)
            {
                case PufferFileListStatus.Puffer_FileListStatus_Add:
                    resourceFinalState.fileMd5AddCount++;
                    break;
                case PufferFileListStatus.Puffer_FileListStatus_Delete:
                    resourceFinalState.fileMd5DeleteCount++;
                    break;
                case PufferFileListStatus.Puffer_FileListStatus_Update:
                    resourceFinalState.fileMd5UpdateCount++;
                    break;
                case PufferFileListStatus.Puffer_FileListStatus_Normal:
                    resourceFinalState.fileMd5NotChangeOrNoLocalEifsCache++;
                    break;
            }
        });
    }

    /// <summary>
    /// Kills every running process whose name is "qsgame". It is called repeatedly from Update
    /// while needKillGameProcess is set.
    /// </summary>
    public void KillGameProcess()
    {
        Process[] ps = Process.GetProcessesByName("qsgame");
        foreach (Process p in ps)
        {
            p.Kill();
        }
    }

    #endregion

    #region 助手方法

    /// <summary>
    /// Formats a number of seconds without zero padding: 3725 gives 1:2:5, 125 gives 2:5 and 45
    /// gives 45. Only the Hours component of TimeSpan is used, so the day part is dropped, for
    /// example 90000 gives 1:0:0.
    /// </summary>
    public string GetNeedTimeStr(int totalTime)
    {
        TimeSpan t = new TimeSpan(0, 0, totalTime);
        string timeStr = string.Empty;
        if (t.Hours > 0)
        {
            timeStr = string.Format("{0}:{1}:{2}", t.Hours, t.Minutes, t.Seconds);
        }
        else if (t.Minutes > 0)
        {
            timeStr = string.Format("{0}:{1}", t.Minutes, t.Seconds);
        }
        else
        {
            timeStr = t.Seconds.ToString();
        }

        return timeStr;
    }

    /// <summary>
    /// 在资源目录下生成 OutFiles.txt,
    /// 列出 bin/pc/qsgame_Data/StreamingAssets/AssetBundles/ 目录下的所有文件(以分号分隔)
    /// </summary>
    public void BuildFileList()
    {
        // Requires InitParams first, because resDirPath comes from there. If the AssetBundles
        // directory does not exist, no file is written.
        LogUtils.LogNormalEvent(string.Format("{0} BuildFileList start {1}", resourceFolderName, Time.realtimeSinceStartup));
        string root = resDirPath;
        string outFileName = root + "/OutFiles.txt";
        string streamDir = root + "/bin/pc/qsgame_Data/StreamingAssets/AssetBundles/";
        if (Directory.Exists(streamDir))
        {
            StringBuilder sb = new StringBuilder();
            string[] files = Directory.GetFiles(streamDir, "*.*", SearchOption.AllDirectories);
            HashSet<string> filePathSet = new HashSet<string>();

            for (int i = 0; i < files.Length; ++i)
            {
                // Removing the forward-slash prefix streamDir works only because both the path and
                // the prefix use forward slashes, giving entries such as sub/a.bundle.
                string relativePath = files[i].Replace('\\', '/').Replace(streamDir, string.Empty);
                sb.Append(relativePath + ";");
                filePathSet.Add(relativePath);
            }

            // Overwrites any existing OutFiles.txt. Every entry, including the last one, ends with
            // a semicolon.
            File.WriteAllText(outFileName, sb.ToString());
        }

    }
    #endregion
}
