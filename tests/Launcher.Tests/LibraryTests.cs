/*
 * Calls the launcher's library code directly, with no frames or child process. It covers settings
 * and version files, zip unpacking, JSON configs, streaming asset loading, the language manager,
 * the core SDK setup, lock-step buffers and archive reads. Tests with files run in a
 * WorkingFolder, and the Zip helper writes test archives with SharpZipLib.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using GCloud;
using GCloud.Dolphin;
using GCloud.LockStep;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using Xunit;

// The project's library calls, each through its own code.
public class LibraryTests
{
    /// <summary>
    /// namesAndContents alternates entry name and content. A name ending in a slash with empty
    /// content makes a folder entry.
    /// </summary>
    static void Zip(string path, params string[] namesAndContents)
    {
        using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
        {
            for (int i = 0; i < namesAndContents.Length; i += 2)
            {
                zip.PutNextEntry(new ZipEntry(namesAndContents[i]));
                byte[] content = Encoding.UTF8.GetBytes(namesAndContents[i + 1]);
                zip.Write(content, 0, content.Length);
            }
        }
    }

    [Fact]
    public void ResolutionIsWrittenToSettingIniAndReadBack()
    {
        using (WorkingFolder folder = new WorkingFolder())
        {
            // The helper's folder is pointed at the temporary folder.
            ResolutionInfoIOHelper.Path = folder.Dir;
            Assert.False(ResolutionInfoIOHelper.HasResolutionInfo());
            Screen.SetResolution(1280, 720, true);
            ResolutionInfoIOHelper.WriteResolutionInfoToFile();
            Assert.True(ResolutionInfoIOHelper.HasResolutionInfo());
            // The screen is changed after writing, so reading 1280x720 back shows the values come
            // from setting.ini and not from Screen.
            Screen.SetResolution(4000, 1000, false);
            int width, height;
            ResolutionInfoIOHelper.ReadResolutionInfoFromFile(out width, out height);
            Assert.Equal(new[] { 1280, 720 }, new[] { width, height });
            Assert.Equal("requestedFullscreen=1", File.ReadAllLines("setting.ini")[1]);

            // A second write still records width 1280, although the screen was last set to
            // 4000x1000.
            ResolutionInfoIOHelper.WriteResolutionInfoToFile();
            Assert.Equal("requestedWidth=1280", File.ReadAllLines("setting.ini")[2]);

            File.Delete("setting.ini");
            // With no setting.ini in the folder itself, the copy under Puffer5/bin/pc is found and
            // read instead.
            folder.Write("Puffer5/bin/pc/setting.ini", "[Display]\nrequestedFullscreen=0\nrequestedWidth=1600\nrequestedHeight=900\n");
            Assert.True(ResolutionInfoIOHelper.HasResolutionInfo());
            ResolutionInfoIOHelper.ReadResolutionInfoFromFile(out width, out height);
            Assert.Equal(new[] { 1600, 900 }, new[] { width, height });
            Screen.SetResolution(1920, 1080, false);
        }
    }

    [Fact]
    public void VersionReadsWritesAndCompares()
    {
        using (WorkingFolder folder = new WorkingFolder())
        {
            Version version = new Version();
            Assert.True(version.ReadFromString("1.2.3.4"));
            Assert.True(version.WriteToFile(folder.Full("v/version.bin")));
            Version read = new Version();
            Assert.True(read.ReadFromFile(folder.Full("v/version.bin")));
            Assert.Equal("1.2.3.4", read.ToString());
            Assert.Equal(0, read.CompareTo(version));
            Version newer = new Version();
            newer.ReadFromString("1.2.10");
            Assert.True(newer.CompareTo(version) > 0);
            Assert.False(new Version().ReadFromString("1.x"));
            // An unread Version prints a single space, and a version read from two parts prints
            // padded to four.
            Assert.Equal(" ", new Version().ToString());
            Assert.True(version.ReadFromString("5.6"));
            Assert.Equal("5.6.0.0", version.ToString());

            // Application.streamingAssetsPath lies inside the temporary folder, so only its
            // relative part is passed to folder.Write.
            folder.Write(Application.streamingAssetsPath.Substring(folder.Dir.Length + 1) + "/version.txt", "3.4.5.6");
            UpdateManager.LoadVersion();
            Assert.Equal("3.4.5.6", UpdateManager.ApkVersion);
            // The build form is the first three parts, with the fourth in brackets.
            Assert.Equal("3.4.5(6)", UpdateManager.ApkBuildVersion);
        }
    }

    [Fact]
    public void UpdateZipUnpacksOnceByMd5AndSkipsEntriesOutsideTheTarget()
    {
        using (WorkingFolder folder = new WorkingFolder())
        {
            Directory.CreateDirectory("zips");
            // The archive holds a folder entry, two files in subfolders and an entry whose name
            // climbs two levels up. It unpacks into banks/Bank, a folder named after the zip.
            Zip("zips/Bank.zip", "a/", string.Empty, "a/one.bnk", "1", "b/two.bnk", "2", "../../outside.txt", "x");
            UpdateZip.StartUnzip(folder.Full("zips"), folder.Full("banks"));
            Assert.Equal("1", File.ReadAllText("banks/Bank/a/one.bnk"));
            Assert.Equal("2", File.ReadAllText("banks/Bank/b/two.bnk"));
            Assert.Equal(UpdateZip.GetMD5HashFromFile("zips/Bank.zip"), File.ReadAllLines("banks/Bank/Bank.md5")[0]);
            // The climbing entry is not written outside the target folder.
            Assert.False(File.Exists("outside.txt"));

            File.WriteAllText("banks/Bank/a/one.bnk", "kept");
            // The second call leaves the edited file alone, since Bank.md5 already holds the hash
            // of the unchanged zip.
            UpdateZip.StartUnzip(folder.Full("zips"), folder.Full("banks"));
            Assert.Equal("kept", File.ReadAllText("banks/Bank/a/one.bnk"));
        }
    }

    [Fact]
    public void JsonSettingsReadAndWritePublicFields()
    {
        ServerConfig server = ServerConfig.CreateFromJson("{\"PufferURL\": \"srv\", \"PufferIds\": [4, 5], \"SelfUpdatePufferId\": 9}");
        // PufferIds survives a save and a reload through JSON.
        Assert.Equal(new List<uint> { 4, 5 }, ServerConfig.CreateFromJson(ServerConfig.SaveToJson(server)).PufferIds);
        ClientConfig client = ClientConfig.CreateFromJson("{\"HasXVersionQSGame\": true, \"XVersionQualificationPercentage\": 30}");
        Assert.True(client.HasXVersionQSGame);
        Assert.Equal(30, client.XVersionQualificationPercentage);
        Assert.Equal("LauncherSetup.exe", SelfUpdateConfig.CreateFromJson(SelfUpdateConfig.SaveToJson(new SelfUpdateConfig { exename = "LauncherSetup.exe" })).exename);
        Assert.True(TestSystemConfig.CreateFromJson("{\"FreezeWuxiaVersion\": true}").FreezeWuxiaVersion);
        Assert.Equal("{\"eifsUrl\":\"http://eifs.example\"}", EifsConfig.SaveToJson(new EifsConfig { eifsUrl = "http://eifs.example" }));
        // Saved JSON is compact, while UpdateParam.ToString indents by two spaces. Carriage
        // returns are removed so either line ending passes.
        Assert.Contains("\n  \"appId\": 7,", new UpdateParam { appId = 7 }.ToString().Replace("\r", string.Empty));
        Assert.Equal(Application.streamingAssetsPath + "/files_pc.ifs", UpdateConfig.GetFirstExtractIfsPath());
    }

    [Fact]
    public void FileLoaderHelperReadsStreamingAssets()
    {
        using (WorkingFolder folder = new WorkingFolder())
        {
            folder.Write(Application.streamingAssetsPath.Substring(folder.Dir.Length + 1) + "/data.txt", "abc");
            Assert.Equal("abc", Encoding.UTF8.GetString(FileLoaderHelper.LoadFromStreamAssets("data.txt")));
            // A missing file gives an empty array, and the async loader has delivered nothing
            // after its first step.
            Assert.Empty(FileLoaderHelper.LoadFromStreamAssets("missing.txt"));
            byte[] loaded = null;
            FileLoaderHelper.LoadFromStreamAssetsAsyc("missing.txt", bytes => loaded = bytes).MoveNext();
            Assert.Null(loaded);
        }
    }

    [Fact]
    public void MultLangMgrSwitchesLanguage()
    {
        MultLangMgr.CreateInstance();
        Assert.Equal(ELang.ZH, MultLangMgr.Instance.GetCurLang());
        MultLangMgr.Instance.SwitchLang(ELang.VI);
        Assert.Equal(ELang.VI, MultLangMgr.Instance.GetCurLang());
        // Making a second instance directly throws InvalidOperationException.
        Assert.Throws<System.InvalidOperationException>(() => new MultLangMgr());
    }

    [Fact]
    public void GCloudCoreStartsAndKeepsTheRemoteConfigUrl()
    {
        Assert.Same(Result.Success, IGCloud.Instance.Initialize(new InitializeInfo(UpdateManager.kGameID, UpdateManager.kGameKey)));
        Assert.Equal(0, GCloudCore.Instance.Initialize());
        // An empty remote config URL is refused.
        Assert.False(GCloudCore.Instance.SetRemoteConfigUrl(string.Empty));
        Assert.True(GCloudCore.Instance.SetRemoteConfigUrl("http://config.example/launcher"));
        Assert.True(GCloudCore.Instance.ClearRemoteConfigCache());
        GCloudCore.Instance.SetUserInfo("channel", "player");
        GCloudCore.Instance.SetLogMode(1);
        GCloudCore.Instance.OnApplicationQuit();
    }

    [Fact]
    public void LockStepBuffersAreReadBackAsWritten()
    {
        LockStepInitializeInfo info = new LockStepInitializeInfo { StartFrameId = 7, ManualUpdateOption = LockStepManualUpdateOption.UpdateAll, IsTcpCritical = true, MaxHistorySize = 30, EnableMesh = true };
        LockStepRoomUserCollection users = new LockStepRoomUserCollection { RoomUserCollection = new List<string> { "ann", "bo" } };
        ApolloBufferWriter writer = new ApolloBufferWriter();
        info.WriteTo(writer);
        users.WriteTo(writer);

        ApolloBufferReader reader = new ApolloBufferReader(writer.GetBufferData());
        // info never sets MaxBufferSize, so 102400 is the value it carried into WriteTo, and
        // starting readInfo at 0 shows that ReadFrom replaces it. Both objects are read back in
        // the order they were written.
        LockStepInitializeInfo readInfo = new LockStepInitializeInfo { MaxBufferSize = 0 };
        LockStepRoomUserCollection readUsers = new LockStepRoomUserCollection();
        readInfo.ReadFrom(reader);
        readUsers.ReadFrom(reader);
        Assert.Equal(new object[] { 102400, 7, LockStepManualUpdateOption.UpdateAll, true, 30, true },
            new object[] { readInfo.MaxBufferSize, readInfo.StartFrameId, readInfo.ManualUpdateOption, readInfo.IsTcpCritical, readInfo.MaxHistorySize, readInfo.EnableMesh });
        Assert.Equal(users.RoomUserCollection, readUsers.RoomUserCollection);
    }

    [Fact]
    public void DolphinArchiveReaderReadsFilesWholeAndAtAnOffset()
    {
        using (WorkingFolder folder = new WorkingFolder())
        {
            Zip("res.zip", "data/a.txt", "hello world");
            IDolphinIFSDataInterface reader = new DolphinIFSDataFactory().CreateDolphinDataMgr();
            Assert.True(reader.Init(new DataIFSInitInfo { ifspath = folder.Dir, ifsname = "res.zip" }));
            uint id = reader.GetFileId("data/a.txt");
            Assert.Equal(11u, reader.GetFileSize(id));
            byte[] buffer = new byte[64];
            // "hello world" is 11 bytes, so the whole-file read asks for exactly 11.
            uint length = 11;
            Assert.True(reader.Read(id, 0, buffer, ref length));
            Assert.Equal("hello world", Encoding.UTF8.GetString(buffer, 0, (int)length));
            length = 64;
            // Reading from offset 6 with room for 64 bytes sets length to the 5 bytes left, which
            // spell world.
            Assert.True(reader.Read(id, 6, buffer, ref length));
            Assert.Equal("world", Encoding.UTF8.GetString(buffer, 0, (int)length));

            // An unknown name maps to uint.MaxValue, and reading that id fails with
            // ErrorNoSuchFile as the last error.
            Assert.Equal(uint.MaxValue, reader.GetFileId("data/missing.txt"));
            Assert.False(reader.Read(uint.MaxValue, 0, buffer, ref length));
            Assert.Equal(DolphinIFSDataImp.ErrorNoSuchFile, reader.GetLastError());
            Assert.True(reader.Uninit());
            Assert.False(reader.Init(new DataIFSInitInfo { ifspath = folder.Dir, ifsname = "missing.zip" }));
        }
    }
}
