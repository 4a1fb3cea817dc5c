/*
 * Uninstalls, installs and launches one fixed updater package from Unity through Android. Init
 * caches the current activity, which UpdateRun needs, so Init must run before UpdateRun. The
 * uninstall and install steps run as shell commands through the Java runtime.
 */
using UnityEngine;

/// <summary>
/// Installs, removes and starts the launcher updater through Android
/// </summary>
public class PackageManager : Singleton<PackageManager>
{
    private const string UPDATER_PACKAGE = "com.fentador.launcherUpdater";
    private AndroidJavaObject m_activity;

    public void Init()
    {
        m_activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    }

    public void OldUpdaterDelete()
    {
        RunShell("pm uninstall " + UPDATER_PACKAGE);
    }

    /// <summary>
    /// Installs silently and returns when the install has ended
    /// </summary>
    public void InstallApk(string path)
    {
        RunShell("pm install -r " + path);
    }

    public void UpdateRun()
    {
        AndroidJavaObject intent = m_activity.Call<AndroidJavaObject>("getPackageManager").Call<AndroidJavaObject>("getLaunchIntentForPackage", UPDATER_PACKAGE);
        m_activity.Call("startActivity", intent);
        // The launcher quits straight after asking Android to start the updater, leaving the
        // updater in the foreground.
        Application.Quit();
    }

    private void RunShell(string command)
    {
        // waitFor makes each shell call return only after its process exits; its exit code is not
        // read.
        new AndroidJavaClass("java.lang.Runtime").CallStatic<AndroidJavaObject>("getRuntime").Call<AndroidJavaObject>("exec", command).Call<int>("waitFor");
    }
}
