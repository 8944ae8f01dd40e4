/*
 * Runs the built launcher end to end through LauncherRun, one job per test. Each test edits its
 * private copy of Launcher_Data and the sample PufferServer before Start. It answers prompts by
 * typing commands such as click with a panel path, or resize with a width and height, on standard
 * input. It then checks the printed shown, hidden and text lines, the files the run left behind,
 * and which executable was started in which folder. WaitFor and WaitForExit fail after 60 seconds,
 * so a run held at a prompt must be answered.
 */
using System;
using System.IO;
using Xunit;

// One test a job of the launcher, each running the example host as the user runs it.
public class LauncherJobTests
{
    /// <summary>
    /// The game sits in Puffer5, the folder of the fifth pack id.
    /// </summary>
    const string GameDir = "Puffer5/bin/pc";
    const string Game = GameDir + "/qsgame.exe";
    const string GameAssets = GameDir + "/qsgame_Data/StreamingAssets";

    [Fact]
    public void StartShowsTheVersionAndPrefersTheServerConfigInThePersistentFolder()
    {
        using (LauncherRun run = new LauncherRun())
        {
            run.Write("Launcher_Data/StreamingAssets/version.txt", "2.3.4.5");
            // The streaming config names a server folder that does not exist. The persistent copy,
            // taken from the unmodified build, names the sample server, so the game starting shows
            // that the persistent config was used.
            run.Write("Launcher_Data/StreamingAssets/ServerConfig.json", "{\"PufferURL\": \"NoSuchServer\", \"PufferIds\": [1, 2, 3, 4, 5], \"SelfUpdatePufferId\": 100}");
            run.Write("PersistentData/ServerConfig.json", File.ReadAllText(Path.Combine(LauncherRun.Build, "Launcher_Data/StreamingAssets/ServerConfig.json")));
            run.Start();
            run.WaitForExit();
            Assert.Contains("text VersionPanel/VersionInfo: Cập nhật phiên bản 2.3.4.5", run.Output);
            // StartedIn reads the folder the game recorded on start, which must be the game's own
            // folder.
            Assert.Equal(run.Full(GameDir), run.StartedIn(Game));
        }
    }

    [Fact]
    public void UpdateSyncsEveryPackUnpacksTheSoundBanksAndStartsTheGame()
    {
        using (LauncherRun run = new LauncherRun())
        {
            // A stale hotfix folder that the update has to remove.
            run.Write(GameAssets + "/hotfix/patch.txt", "stale");
            run.Start();
            run.WaitForExit();
            for (int i = 1; i <= 4; i++) Assert.True(File.Exists(run.Full("Puffer" + i + "/bin/pack" + i + ".txt")));
            Assert.Contains("text VersionPanel/UpdateInfo: Đang tải xuống.Gói dữ liệu 5/5 (0%)", run.Output);
            // OutFiles.txt of pack 5 names the sound bank zip and ends with a semicolon.
            Assert.Equal("artdata/Audio/GeneratedSoundBanks/WindowsZip/Bank.zip;", File.ReadAllText(run.Full("Puffer5/OutFiles.txt")));
            Assert.Equal(File.ReadAllText(run.Full(GameAssets + "/version.txt")), File.ReadAllText(run.Full(GameAssets + "/version.dat")));
            Assert.False(Directory.Exists(run.Full(GameAssets + "/hotfix")));
            string banks = run.Full(GameAssets + "/AssetBundles/artdata/Audio/GeneratedSoundBanks/");
            Assert.True(File.Exists(banks + "Windows/Bank/Init.bnk"));
            // Bank.md5 holds the zip's hash on its first line, tying the unpacked Windows/Bank
            // folder to that zip.
            Assert.Equal(UpdateZip.GetMD5HashFromFile(banks + "WindowsZip/Bank.zip"), File.ReadAllLines(banks + "Windows/Bank/Bank.md5")[0]);
            Assert.Equal(run.Full(GameDir), run.StartedIn(Game));
        }
    }

    [Fact]
    public void NewerLauncherAsksToUpdateConfirmStartsTheInstallerAndCancelQuits()
    {
        using (LauncherRun run = new LauncherRun())
        {
            run.OfferNewerLauncher();
            run.Start();
            run.WaitFor("Phiên bản mới nhất 9.0.0.0");
            run.Type("click VersionPanel/SelfUpdatePanel/ConfirmBtn");
            run.WaitForExit();
            // The installer is started in the run's own folder, not in SelfUpdate/bin.
            Assert.Equal(run.Dir, run.StartedIn("SelfUpdate/bin/LauncherSetup.exe"));

            // The record from the first run is deleted, so its absence after Cancel shows the
            // installer was not started again.
            File.Delete(run.Full("SelfUpdate/bin/LauncherSetup.exe.started"));
            run.Start();
            run.WaitFor("shown VersionPanel/SelfUpdatePanel");
            run.Type("click VersionPanel/SelfUpdatePanel/CancelBtn");
            run.WaitForExit();
            Assert.False(File.Exists(run.Full("SelfUpdate/bin/LauncherSetup.exe.started")));
            // Cancel quits before any pack is synced, so Puffer1 never appears.
            Assert.False(Directory.Exists(run.Full("Puffer1")));
        }
    }

    [Fact]
    public void SelfUpdatePufferIdZeroShowsTheCheckFailedAlert()
    {
        using (LauncherRun run = new LauncherRun())
        {
            run.Write("Launcher_Data/StreamingAssets/ServerConfig.json", "{\"PufferURL\": \"PufferServer\", \"PufferIds\": [1, 2, 3, 4, 5], \"SelfUpdatePufferId\": 0}");
            run.Start();
            // A self-update pack id of 0 shows the check-failed alert, and no SelfUpdate folder is
            // made.
            run.WaitFor("text VersionPanel/AlertPanel/Message: Kiểm tra thông tin cập nhật thất bại");
            Assert.False(Directory.Exists(run.Full("SelfUpdate")));
        }
    }

    [Fact]
    public void FailedInitShowsTheErrorAndRetryRunsTheUpdateAgain()
    {
        using (LauncherRun run = new LauncherRun())
        {
            // Moving pack 3 out of the server makes its init fail with code 1. It is moved back
            // before Retry so the second pass completes.
            Directory.Move(run.Full("PufferServer/3"), run.Full("pack3"));
            run.Start();
            run.WaitFor("text VersionPanel/AlertPanel/Message: Gói dữ liệu 3/5 khởi tạo thất bại, mã lỗi 1");
            run.Type("click VersionPanel/AlertPanel/ConfirmBtn");
            run.WaitFor("shown VersionPanel/RetryBtn");
            Directory.Move(run.Full("pack3"), run.Full("PufferServer/3"));
            run.Type("click VersionPanel/RetryBtn");
            run.WaitForExit();
            Assert.True(File.Exists(run.Full("Puffer3/bin/pack3.txt")));
            Assert.Equal(run.Full(GameDir), run.StartedIn(Game));
        }
    }

    [Fact]
    public void RepairWritesTheTagAndQuitsAndTheNextStartRestoresDamagedFiles()
    {
        using (LauncherRun run = new LauncherRun())
        {
            // The original self-update config is saved before OfferNewerLauncher overwrites it. It
            // is written back before the second start, so that start is not held by the prompt.
            string updateConfig = File.ReadAllText(run.Full("PufferServer/100/bin/updateconfig.json"));
            run.OfferNewerLauncher();
            run.Start();
            run.WaitFor("shown VersionPanel/SelfUpdatePanel");
            run.Type("click VersionPanel/RecoverBtn");
            run.WaitFor("shown VersionPanel/ConfirmPanel");
            run.Type("click VersionPanel/ConfirmPanel/ConfirmBtn");
            run.WaitForExit();
            // Confirming the repair only writes recoverTag.txt and quits.
            Assert.True(File.Exists(run.Full("PersistentData/recoverTag.txt")));

            run.Write("PufferServer/100/bin/updateconfig.json", updateConfig);
            // Pack 1 is damaged locally. With the tag present, the next start restores the file
            // from the server and deletes the tag.
            run.Write("Puffer1/bin/pack1.txt", "damaged");
            run.Start();
            run.WaitForExit();
            Assert.Contains("Puffer1 Restore success, with files fixed", run.Output);
            Assert.Equal(File.ReadAllText(run.Full("PufferServer/1/bin/pack1.txt")), File.ReadAllText(run.Full("Puffer1/bin/pack1.txt")));
            Assert.False(File.Exists(run.Full("PersistentData/recoverTag.txt")));
        }
    }

    /// <summary>
    /// Percentage 100 qualifies the player and shows the choice panel, where LeftBtn starts the
    /// alternative executable in Puffer5/bin/pcx and RightBtn starts the normal game. Percentage 0
    /// shows no panel and starts the normal game.
    /// </summary>
    [Theory]
    [InlineData(100, "LeftBtn", "Puffer5/bin/pcx/qsgamex.exe")]
    [InlineData(100, "RightBtn", Game)]
    [InlineData(0, null, Game)]
    public void QualifiedPlayerChoosesTheAlternativeOrTheNormalGame(int percentage, string choice, string started)
    {
        using (LauncherRun run = new LauncherRun())
        {
            run.Write("Launcher_Data/StreamingAssets/ClientConfig.json", "{\"HasXVersionQSGame\": true, \"XVersionQualificationPercentage\": " + percentage + ", "
                + "\"VersionDifferenceDesc\": \"Two builds\", \"XVersionDesc\": \"New\", \"NormalVersionDesc\": \"Classic\", "
                + "\"XVersionWorkingDir\": \"Puffer5/bin/pcx\", \"XVersionExecutableDir\": \"Puffer5/bin/pcx/qsgamex.exe\"}");
            // Pack 5 on the server gains pcx/qsgamex.exe, a copy of the game, so the sync brings
            // the alternative build.
            Directory.CreateDirectory(run.Full("PufferServer/5/bin/pcx"));
            File.Copy(run.Full("PufferServer/5/bin/pc/qsgame.exe"), run.Full("PufferServer/5/bin/pcx/qsgamex.exe"));
            run.Start();
            if (choice != null)
            {
                run.WaitFor("text VersionPanel/XVersionQSGamePanel/DiffDesc: Two builds");
                run.Type("click VersionPanel/XVersionQSGamePanel/" + choice);
            }
            run.WaitForExit();
            Assert.Equal(choice != null, run.Output.Contains("shown VersionPanel/XVersionQSGamePanel"));
            Assert.Equal(run.Full(Path.GetDirectoryName(started)), run.StartedIn(started));
        }
    }

    [Fact]
    public void FailingFifthPackWithPreDownloadShowsThePreDownloadNotice()
    {
        using (LauncherRun run = new LauncherRun())
        {
            Directory.Delete(run.Full("PufferServer/5"), true);
            // An empty PreDownload marker together with a missing fifth pack turns the failure
            // into the pre-download notice.
            run.Write("Launcher_Data/StreamingAssets/PreDownload", string.Empty);
            run.Start();
            run.WaitFor("text VersionPanel/AlertPanel/Message: Bạn đã hoàn tất nhiệm vụ tải dữ liệu");
        }
    }

    [Fact]
    public void FrozenTestVersionSkipsTheSelfUpdate()
    {
        using (LauncherRun run = new LauncherRun())
        {
            run.OfferNewerLauncher();
            // FreezeWuxiaVersion skips the self-update even though a newer launcher is offered,
            // and the game still starts.
            run.Write("Launcher_Data/StreamingAssets/TestConfigForWuxia.json", "{\"FreezeWuxiaVersion\": true}");
            run.Start();
            run.WaitForExit();
            Assert.False(Directory.Exists(run.Full("SelfUpdate")));
            Assert.Equal(run.Full(GameDir), run.StartedIn(Game));
        }
    }

    [Fact]
    public void PlayButtonOpensThePreviewAndSkipClosesIt()
    {
        using (LauncherRun run = new LauncherRun())
        {
            run.OfferNewerLauncher();
            run.Start();
            run.WaitFor("shown VersionPanel/SelfUpdatePanel");
            run.Type("click VersionPanel/PreVideo/playVideoBtn2");
            run.WaitFor("shown VersionPanel/PreviewVideoPanel");
            run.WaitFor("StartPlay, url : https://video.example/startvideo/Chapter2.mp4");
            run.Type("click VersionPanel/PreviewVideoPanel/skipBtnPrv");
            // The after argument requires the hidden line to follow the shown line, so a hidden
            // state printed earlier does not count.
            run.WaitFor("hidden VersionPanel/PreviewVideoPanel", "shown VersionPanel/PreviewVideoPanel");
        }
    }

    [Fact]
    public void LoadingEndsOnTheBackgroundThatTheHourPicks()
    {
        int hour = DateTime.Now.Hour;
        // Hours 7 to 15 pick 1, hours 16 to 19 pick 2 and any other hour picks 3. At hour 17, for
        // example, only BgMain01 and BgMain03 are printed hidden.
        int picked = hour >= 7 && hour < 16 ? 1 : hour >= 16 && hour < 20 ? 2 : 3;
        using (LauncherRun run = new LauncherRun())
        {
            run.Start();
            run.WaitForExit();
            Assert.Contains("hidden VersionPanel/LoadingScreen", run.Output);
            for (int i = 1; i <= 3; i++) Assert.Equal(i != picked, run.Output.Contains("hidden BgMain0" + i));
        }
    }

    [Fact]
    public void ResizedWindowIsWrittenToSettingIni()
    {
        using (LauncherRun run = new LauncherRun())
        {
            run.OfferNewerLauncher();
            run.Start();
            run.WaitFor("shown VersionPanel/SelfUpdatePanel");
            run.Type("resize 1280 720");
            // setting.ini is written while the prompt is still open, before Cancel quits.
            run.Until(() => File.Exists(run.Full("setting.ini")), "setting.ini");
            run.Type("click VersionPanel/SelfUpdatePanel/CancelBtn");
            run.WaitForExit();
            Assert.Equal(new[] { "[Display]", "requestedFullscreen=0", "requestedWidth=1280", "requestedHeight=720" }, File.ReadAllLines(run.Full("setting.ini")));
        }
    }
}
