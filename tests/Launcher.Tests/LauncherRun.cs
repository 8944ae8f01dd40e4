using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A temporary folder, deleted after the test.
class TempFolder : IDisposable
{
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "launcher-" + Guid.NewGuid().ToString("N"));

    public TempFolder()
    {
        Directory.CreateDirectory(Dir);
    }

    public string Full(string relative)
    {
        return Path.Combine(Dir, relative);
    }

    public void Write(string relative, string content)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Full(relative)));
        File.WriteAllText(Full(relative), content);
    }

    public virtual void Dispose()
    {
        Directory.Delete(Dir, true);
    }
}

// The working folder of the engine stand-in's paths in this process, while a test runs.
sealed class WorkingFolder : TempFolder
{
    readonly string previous = Environment.CurrentDirectory;

    public WorkingFolder()
    {
        Environment.CurrentDirectory = Dir;
    }

    public override void Dispose()
    {
        Environment.CurrentDirectory = previous;
        base.Dispose();
    }
}

// Runs the example host as a child process in a working folder of its own, laid out as its build
// is: Launcher_Data/StreamingAssets and the sample server PufferServer, copied for each test.
sealed class LauncherRun : TempFolder
{
    public static readonly string Build = AppDomain.CurrentDomain.BaseDirectory;
    readonly List<string> lines = new List<string>();
    Process process;

    public LauncherRun()
    {
        CopyFolder(Path.Combine(Build, "Launcher_Data"), Full("Launcher_Data"));
        CopyFolder(Path.Combine(Build, "PufferServer"), Full("PufferServer"));
    }

    // A newer launcher on the server: the self-update prompt holds the launcher until it is answered.
    public void OfferNewerLauncher()
    {
        Write("PufferServer/100/bin/updateconfig.json", "{\"version\": \"9.0.0.0\", \"exename\": \"LauncherSetup.exe\"}");
    }

    public string Output
    {
        get { lock (lines) return string.Join("\n", lines); }
    }

    public void Start()
    {
        lock (lines) lines.Clear();
        ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(Build, "Launcher.exe") + "\"")
        {
            WorkingDirectory = Dir,
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8,
            StandardErrorEncoding = Encoding.UTF8,
        };
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        process = new Process { StartInfo = info };
        process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
        process.ErrorDataReceived += (sender, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    // Waits until a printed line holds the text, after the line that holds "after" where one is named.
    public void WaitFor(string printed, string after = "")
    {
        Until(() =>
        {
            string output = Output;
            int start = output.IndexOf(after, StringComparison.Ordinal);
            return start >= 0 && output.IndexOf(printed, start, StringComparison.Ordinal) >= 0;
        }, "'" + printed + "' printed");
    }

    public void Type(string line)
    {
        process.StandardInput.WriteLine(line);
        process.StandardInput.Flush();
    }

    public void WaitForExit()
    {
        Assert.True(process.WaitForExit(60000), "the launcher did not quit:\n" + Output);
        process.WaitForExit();
    }

    // The game or installer stand-in records the folder it was started in beside itself.
    public string StartedIn(string executable)
    {
        string record = Full(executable + ".started");
        Until(() => File.Exists(record) && new FileInfo(record).Length > 0, record + " written");
        return File.ReadAllText(record).Trim();
    }

    public void Until(Func<bool> condition, string what)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 60, "timed out waiting for " + what + ":\n" + Output);
            Thread.Sleep(20);
        }
    }

    public override void Dispose()
    {
        if (process != null && !process.HasExited) process.Kill();
        base.Dispose();
    }

    public static void CopyFolder(string from, string to)
    {
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, file.Substring(from.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }
}
