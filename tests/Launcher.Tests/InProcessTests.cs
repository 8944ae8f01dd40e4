/*
 * Drives launcher components inside the test process. Each test builds GameObjects, wires their
 * fields, calls the component and steps the engine loop with Host.RunFrame until an expected end,
 * then checks fields, files or static state. Tests that touch files use WorkingFolder, so relative
 * paths resolve inside a fresh temporary folder. Engine state such as the screen size persists
 * across tests, so tests destroy their objects, run one more frame and set the resolution back to
 * 1920x1080.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Managers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

// Frames stepped quickly in this process, through the engine stand-in's host entry.
static class Frames
{
    /// <summary>
    /// Runs frames until the routine ends, calling eachFrame with the zero-based frame index before
    /// each RunFrame. The 20000-frame cap turns a routine that never ends into a failed assertion
    /// instead of a hung run.
    /// </summary>
    public static void RunUntilDone(MonoBehaviour owner, IEnumerator routine, Action<int> eachFrame = null)
    {
        bool done = false;
        // Then yields the whole routine before its callback, so done flips after the routine's
        // last step, not after its first yield.
        owner.StartCoroutine(Then(routine, () => done = true));
        for (int frame = 0; !done; frame++)
        {
            Assert.True(frame < 20000, "the routine did not end");
            if (eachFrame != null) eachFrame(frame);
            Host.RunFrame();
            // Each frame spans at least a millisecond, so reaching the cap takes at least about 20
            // seconds of real time.
            Thread.Sleep(1);
        }
    }

    static IEnumerator Then(IEnumerator routine, Action after)
    {
        yield return routine;
        after();
    }
}

public class PufferRestoreMgrTests
{
    // Pack 7 of a server folder, synced into "Pack" where a file stands in the way of the folder bin.
    static PufferRestoreMgr DownloadWithABlockedFile(Action<int> eachFrame)
    {
        File.WriteAllText(Directory.CreateDirectory("server/7/bin").FullName + "/a.txt", "a");
        Directory.CreateDirectory("Pack");
        // A plain file named bin sits where the folder bin must be created, so syncing
        // Pack/bin/a.txt fails while it exists.
        File.WriteAllText("Pack/bin", "in the way");
        PufferRestoreMgr mgr = new GameObject("puffer").AddComponent<PufferRestoreMgr>();
        Assert.True(mgr.InitParams("server", 7, "Pack", "Pack", false));
        // eachFrame is passed to the download only, so its frame numbers count from the start of
        // the download.
        Frames.RunUntilDone(mgr, mgr.InitPufferResourceProgress());
        Assert.Equal(PufferRestoreMgr.PufferResourceState.eInitSuccess, mgr.resourceFinalState.finalState);
        Frames.RunUntilDone(mgr, mgr.DownloadPufferResourceProgress(), eachFrame);
        UnityEngine.Object.Destroy(mgr.gameObject);
        Host.RunFrame();
        return mgr;
    }

    [Fact]
    public void FailedFilesAreRetriedAfterTheWaitUntilTheySucceed()
    {
        using (new WorkingFolder())
        {
            // At download frame 300 the blocking file is removed, so a retry after that can create
            // Pack/bin and the sync ends in eDownloadSuccess.
            PufferRestoreMgr mgr = DownloadWithABlockedFile(frame => { if (frame == 300) File.Delete("Pack/bin"); });
            Assert.Equal(PufferRestoreMgr.PufferResourceState.eDownloadSuccess, mgr.resourceFinalState.finalState);
            Assert.Equal("a", File.ReadAllText("Pack/bin/a.txt"));
        }
    }

    [Fact]
    public void RetriesGiveUpWithTheErrorText()
    {
        using (new WorkingFolder())
        {
            // With no callback the file stays, so the retries run out and the download ends in
            // eDownloadFailed.
            PufferRestoreMgr mgr = DownloadWithABlockedFile(null);
            Assert.Equal(PufferRestoreMgr.PufferResourceState.eDownloadFailed, mgr.resourceFinalState.finalState);
            // The text begins with the target folder name Pack and the same code 2 that errorCode
            // holds.
            Assert.StartsWith("Pack tải xuống thất bại, mã lỗi 2, thông tin ", UpdateGlobalVariables.errorText);
            Assert.Equal(2u, UpdateGlobalVariables.errorCode);
        }
    }
}

public class UIBackgroundTests
{
    /// <summary>
    /// For 1600x1200 the expected size is 1920 wide and 1920 × 1200 / 1600 = 1440 high, each plus
    /// one. For 2560x1080 it is the screen size plus one on each side.
    /// </summary>
    [Theory]
    [InlineData(1600, 1200, 1921, 1441)]
    [InlineData(2560, 1080, 2561, 1081)]
    public void MatchScreenSizesTheBackgroundToANarrowOrAWideScreen(int width, int height, float expectedWidth, float expectedHeight)
    {
        Screen.SetResolution(width, height, false);
        GameObject background = new GameObject("background");
        background.AddComponent<UIBackground>().ScaleType = UIBackground.UIScaleType.UIST_MATCH_SCREEN;
        Host.RunFrame();
        RectTransform rect = background.GetComponent<RectTransform>();
        Assert.Equal(expectedWidth, rect.sizeDelta.x, 1);
        Assert.Equal(expectedHeight, rect.sizeDelta.y, 1);
        Assert.Equal(0.5f, rect.pivot.x);
        UnityEngine.Object.Destroy(background);
        // Screen state outlives this test in the process.
        Screen.SetResolution(1920, 1080, false);
    }
}

public class VideoPlayerExternalTests
{
    [Fact]
    public void PlaysAClipFromStreamingAssetsToItsEnd()
    {
        using (WorkingFolder folder = new WorkingFolder())
        {
            Directory.CreateDirectory(Application.streamingAssetsPath);
            File.WriteAllText(Application.streamingAssetsPath + "/intro.mp4", string.Empty);
            GameObject screen = new GameObject("video");
            screen.AddComponent<VideoPlayer>();
            screen.AddComponent<AudioSource>();
            VideoPlayerExternal player = screen.AddComponent<VideoPlayerExternal>();
            player.image = screen.AddComponent<RawImage>();
            bool finished = false;
            player.StartPlay("intro", null, () => finished = true);
            for (int frame = 0; frame < 300 && !finished; frame++) Host.RunFrame();
            Assert.True(finished);
            Assert.NotNull(player.image.texture);
            UnityEngine.Object.Destroy(screen);
            Host.RunFrame();
        }
    }
}

public class GcloudCallbacksQueueManagerTests
{
    [Fact]
    public void ActionsQueuedFromOtherThreadsRunOnTheMainLoopPastOneThatThrows()
    {
        // The manager is made on the main thread, as Unity makes objects there alone.
        Assert.NotNull(Singleton<GcloudCallbacksQueueManager>.Instance);
        int mainThread = Thread.CurrentThread.ManagedThreadId;
        int ran = 0, offMain = 0;
        Thread[] threads = new Thread[4];
        for (int t = 0; t < threads.Length; t++)
        {
            threads[t] = new Thread(() =>
            {
                for (int i = 0; i < 50; i++)
                {
                    Singleton<GcloudCallbacksQueueManager>.Instance.AddCallbackToQueue(() =>
                    {
                        // ran and offMain are plain ints written inside the callbacks, and offMain
                        // staying 0 shows that every callback ran on the thread running the test.
                        ran++;
                        if (Thread.CurrentThread.ManagedThreadId != mainThread) offMain++;
                    });
                }
                Singleton<GcloudCallbacksQueueManager>.Instance.AddCallbackToQueue(() => { throw new InvalidOperationException("callback failed"); });
            });
            threads[t].Start();
        }
        foreach (Thread thread in threads) thread.Join();
        Host.RunFrame();
        // 204 actions were queued, 50 counting ones and one throwing one per thread. All 200
        // counted after a single frame, so the four that threw did not stop the rest.
        Assert.Equal(200, ran);
        Assert.Equal(0, offMain);
    }
}

public class QSTimerTests
{
    [Fact]
    public void DelayExecFiresOnceAfterItsTime()
    {
        int fired = 0;
        // One Update right after scheduling is too soon for the 0.05-second delay, and 30 more
        // fire it exactly once.
        QSTimer.DelayExec(0.05f, timer => fired++);
        QSTimerSystem.Instance.Update();
        Assert.Equal(0, fired);
        for (int i = 0; i < 30; i++) QSTimerSystem.Instance.Update();
        Assert.Equal(1, fired);
    }

    [Fact]
    public void RepeatExecFiresItsCountAndToDeleteStopsATimer()
    {
        int repeated = 0, deleted = 0;
        QSTimer.RepeatExec(0f, timer => repeated++, 3);
        QSTimer forever = QSTimer.RepeatExec(0f, timer => deleted++, -1);
        for (int i = 0; i < 10; i++) QSTimerSystem.Instance.Update();
        // Count 3 stops after three calls although 20 Updates run. ToDelete(true) stops the
        // endless timer, whose callback ran 11 times over both loops, and leaves its RepeatCount
        // at 0.
        forever.ToDelete(true);
        for (int i = 0; i < 10; i++) QSTimerSystem.Instance.Update();
        Assert.Equal(3, repeated);
        Assert.Equal(11, deleted);
        Assert.Equal(0, forever.RepeatCount);
    }
}

public class SelectPanelTests
{
    [Fact]
    public void AChoiceThatOpensThePanelAgainKeepsTheNewChoices()
    {
        GameObject gameObject = new GameObject("select");
        // The object stays inactive while its fields are wired, so the panel's Awake and OnEnable,
        // which Unity defers on inactive objects, run only at SetActive(true).
        gameObject.SetActive(false);
        SelectPanel panel = gameObject.AddComponent<SelectPanel>();
        panel.diffDescTest = panel.choiceLeftDescText = panel.choiceRightDescText = gameObject.AddComponent<Text>();
        panel.choiceLeftButton = new GameObject("left").AddComponent<Button>();
        panel.choiceRightButton = new GameObject("right").AddComponent<Button>();
        gameObject.SetActive(true);
        string picked = null;
        // The left choice of the first Show calls Show again with new choices. Pressing left must
        // leave the panel open with the second set in place, and right then picks d and hides the
        // panel.
        panel.Show("first", "a", "b", () => panel.Show("second", "c", "d", () => picked = "c", () => picked = "d"), () => picked = "b");
        panel.choiceLeftButton.onClick.Invoke();
        Assert.True(gameObject.activeSelf);
        panel.choiceRightButton.onClick.Invoke();
        Assert.Equal("d", picked);
        Assert.False(gameObject.activeSelf);
        UnityEngine.Object.Destroy(gameObject);
        Host.RunFrame();
    }
}

public class UIVideoPlayerSlimTests
{
    [Fact]
    public void AVideoThatFailsToLoadEndsTheLoadingAndCallsBack()
    {
        using (new WorkingFolder())
        {
            string movie = Application.persistentDataPath + "/AssetBundles/artdata/Movie/Chapter1.mp4";
            Directory.CreateDirectory(Path.GetDirectoryName(movie));
            File.WriteAllText(movie, string.Empty);
            GameObject screen = new GameObject("video");
            screen.SetActive(false);
            screen.AddComponent<VideoPlayer>();
            screen.AddComponent<AudioSource>();
            UIVideoPlayer_Slim player = screen.AddComponent<UIVideoPlayer_Slim>();
            player.image = screen.AddComponent<RawImage>();
            player.loading = new GameObject("loading");
            screen.SetActive(true);
            bool finished = false;
            player.StartPlay("Chapter1", null, () => finished = true);
            Assert.True(player.IsLoading);
            // Deleting the file after StartPlay makes the load fail. Within ten frames the player
            // must call back, clear IsLoading and hide the loading object.
            File.Delete(movie);
            for (int frame = 0; frame < 10 && !finished; frame++) Host.RunFrame();
            Assert.True(finished);
            Assert.False(player.IsLoading);
            Assert.False(player.loading.activeSelf);
            UnityEngine.Object.Destroy(screen);
            Host.RunFrame();
        }
    }
}
