/*
 * Drives the scene from Program.BuildScene through Engine.Frame or Program.Run against real
 * folders under /storage, and checks the objects shown, the files left and the console output,
 * where the stub prints texts and Java calls. The constructor and Dispose both clear the update
 * folders and the copied apk, and /storage is deleted only if the test made it. Tests run one at a
 * time because they share the console, the static Engine state and these folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LauncherTests : IDisposable
{
    private const string USB = "/storage/usb3host";
    private const string DATA = "/storage/emulated/0/Android/data";
    private const string LAUNCHER_APK = "/storage/emulated/0/ATS/Temp/launcher.apk";
    private readonly StringWriter m_output = new StringWriter();
    private readonly Dictionary<string, GameObject> m_scene;
    /// <summary>
    /// Read at field initialization, before the constructor makes DATA, so it is true only when
    /// /storage was absent before the test.
    /// </summary>
    private readonly bool m_madeStorage = !Directory.Exists("/storage");

    public LauncherTests()
    {
        Directory.CreateDirectory(DATA);
        Directory.CreateDirectory(Path.GetDirectoryName(LAUNCHER_APK));
        Clean();
        // Redirected before BuildScene so that the Awake and OnEnable output of the new scene is
        // captured too.
        Console.SetOut(m_output);
        m_scene = Program.BuildScene();
    }

    public void Dispose()
    {
        Clean();
        if (m_madeStorage)
        {
            Directory.Delete("/storage", true);
        }
    }

    private static void Clean()
    {
        foreach (string folder in new[] { USB, DATA + "/Sensor_dll", DATA + "/com.fentador.launcherUpdater" })
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
        File.Delete(LAUNCHER_APK);
    }

    /// <summary>
    /// Runs bare frames, without the taps Program.Run makes on the start button and the fail panel.
    /// </summary>
    private void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    [Fact]
    public void StartScreenShowsTheStartButtonAfterTwoSeconds()
    {
        // At 1/64 s a frame, 127 frames bring the clock to 1.984 s and the 128th brings it to
        // exactly 2 s.
        Frames(127);
        Assert.False(m_scene["startBtn"].activeSelf);
        Frames(1);
        Assert.True(m_scene["startBtn"].activeSelf && m_scene["startText"].activeSelf);
        Assert.False(m_scene["startLoadingImg"].activeSelf);
        Assert.Contains("InternalUart.ComPortInit()", m_output.ToString());
        Assert.Contains("UnityPlayer.currentActivity", m_output.ToString());
    }

    [Fact]
    public void SpinnerTurnsWhileShownAndStopsWhenHidden()
    {
        Transform spinner = m_scene["startLoadingImg"].transform;
        Frames(10);
        // Rotate in the stub never wraps, so ten frames read as -40 rather than 320.
        Assert.Equal(-40f, spinner.eulerAngles.Z);
        m_scene["startLoadingImg"].SetActive(false);
        Frames(10);
        // An unchanged angle after ten more frames shows the turning stopped once the spinner was
        // hidden.
        Assert.Equal(-40f, spinner.eulerAngles.Z);
    }

    [Fact]
    public void UpdateInstallsTheHighestVersionFromTheUsb()
    {
        Directory.CreateDirectory(USB + "/sub");
        // Each entry's content is its zip's version, so the files read back show which zip was
        // extracted.
        foreach (string version in new[] { "1.2.3_24", "1.2.0" })
        {
            using ZipArchive zip = ZipFile.Open($"{USB}/sub/updateFile_{version}.zip", ZipArchiveMode.Create);
            foreach (string entry in new[] { "Sensor_dll/sensor.so", "launcher.apk", "LAUNCHER_UPDATER_1.1.apk" })
            {
                using StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open());
                writer.Write(version);
            }
        }

        int frames = Program.Run(m_scene);

        // 60 * 64 frames are 60 s of frame clock, so the update finished before that limit.
        Assert.True(frames < 60 * 64);
        Assert.Equal("1.2.3", m_scene["updateLauncherVer"].GetComponent<Text>().text);
        Assert.Equal("1.2.3_24", File.ReadAllText(DATA + "/Sensor_dll/sensor.so"));
        Assert.Equal("1.2.3_24", File.ReadAllText(LAUNCHER_APK));
        // The zip that was installed is gone, while the lower version stays on the USB.
        Assert.False(File.Exists(USB + "/sub/updateFile_1.2.3_24.zip"));
        Assert.True(File.Exists(USB + "/sub/updateFile_1.2.0.zip"));
        Assert.False(File.Exists(DATA + "/com.fentador.launcherUpdater/LAUNCHER_UPDATER_1.1.apk"));
        string output = m_output.ToString();
        Assert.Contains("exec(pm uninstall com.fentador.launcherUpdater)", output);
        Assert.Contains("exec(pm install -r " + DATA + "/com.fentador.launcherUpdater/LAUNCHER_UPDATER_1.1.apk)", output);
        Assert.Contains("InternalUart.Disconnect()", output);
        Assert.Contains("startActivity", output);
        Assert.False(m_scene["failPanel"].activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NoUsableUpdateFileShowsTheFailPanelAndQuits(bool brokenFile)
    {
        if (brokenFile)
        {
            Directory.CreateDirectory(USB);
            // Creating and disposing at once leaves a zip with no entries.
            ZipFile.Open(USB + "/updateFile_1.0.zip", ZipArchiveMode.Create).Dispose();
        }

        int frames = Program.Run(m_scene);

        // No file: the search shows the panel. A file whose update breaks: the 60 s limit does.
        Assert.Equal(brokenFile, frames >= 62 * 64);
        Assert.True(m_scene["failPanel"].activeSelf);
        Assert.False(m_scene["searchingPanel"].activeSelf);
        Assert.EndsWith("Application.Quit" + Environment.NewLine, m_output.ToString());
    }
}
