/*
 * Runs an update of the Android launcher from a USB drive. Start sets up the serial port and
 * package manager singletons, then shows the start button after two seconds. Pressing it starts
 * the USB scan and a 60-second timeout side by side. The scan walks the USB mount for updateFile_*
 * files and picks the one with the highest dotted version. AndroidUSBUpdate then unzips it on a
 * worker thread, moves the sensor folder and launcher APK into place, disconnects serial, installs
 * the updater APK and hands off to the package manager. Fields such as filePath and updateFiles
 * carry state between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class LauncherMainScript : MonoBehaviour
{
    public static GAME_STATE eGAME_STATE;
    public static string strOS;//0 -win, 1 -mac, [2-Android]
    #region Variables  ======================================================

    [SerializeField] private GameObject startPanel;
    [SerializeField] private GameObject startBtn;
    [SerializeField] private GameObject startText;
    [SerializeField] private GameObject startLoadingImg;
    [SerializeField] private GameObject searchingPanel;
    [SerializeField] private Text searchingText;
    [SerializeField] private GameObject searchingAni;
    [SerializeField] private GameObject updateStartPanel;
    [SerializeField] private GameObject updateStartPanelAni;
    [SerializeField] private Text updateLauncherVer;
    [SerializeField] private GameObject failPanel;
    [SerializeField] private GameObject failQuitBtn;
    [SerializeField] private Text logtext;

    private float seconds;
    private string usb_Path;
    /// <summary>
    /// Set by AndroidUSBUpdate just before the unzip thread starts, and read by UnZipThread on that
    /// thread.
    /// </summary>
    private string filePath = "";
    private string sensorDllFolderPath = "/storage/emulated/0/Android/data/Sensor_dll";
    /// <summary>
    /// Extraction target for the update zip; sensorDllTempPath and tempLauncherPath point inside
    /// it, at the Sensor_dll folder and launcher.apk that the zip is expected to supply.
    /// </summary>
    private string androidUpdateLauncherPath = "/storage/emulated/0/Android/data/com.fentador.launcherUpdater";
    private string sensorDllTempPath = "/storage/emulated/0/Android/data/com.fentador.launcherUpdater/Sensor_dll";
    private string tempLauncherPath = "/storage/emulated/0/Android/data/com.fentador.launcherUpdater/launcher.apk";
    private string launcherPath = "/storage/emulated/0/ATS/Temp/launcher.apk";
    private string updaterApkPath = "/storage/emulated/0/Android/data/com.fentador.launcherUpdater/LAUNCHER_UPDATER_1.1.apk";
    private string updateUSBPath = "";
    /// <summary>
    /// Filled by USBSearchUpdaterFile and read when choosing the newest version; nothing in this
    /// class clears it between scans.
    /// </summary>
    private List<string> updateFiles = new List<string>();
    private string launcherVer;
    private string launcherUpdater_Name;
    /// <summary>
    /// Handle that CheckTime uses to stop the scan once its time limit passes.
    /// </summary>
    private Coroutine scanUsb;
    private Coroutine timeRoop;
    private bool bIsRunLauncher;
    private  bool bIsInstallBootCheck;
    #endregion

    #region Loop  ======================================================
    private void Awake()
    {
        Screen.SetResolution(1080, 1920, false);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = false;
        strOS = "0";    //플랫폼 check 
    }

    void Start()
    {
        Singleton<NativeInternaluart>.Instance.Init();
        Singleton<NativeInternaluart>.Instance.ComPortInit();
        Singleton<PackageManager>.Instance.Init();
        StartCoroutine(StartButtonOn());
    }
    #endregion
    IEnumerator StartButtonOn()
    {
        
        // Realtime wait, so the two-second delay is not affected by Time.timeScale.
        yield return new WaitForSecondsRealtime(2f);
        startBtn.SetActive(true);
        startText.SetActive(true);
        startLoadingImg.SetActive(false);
    }

    #region USB관련 부분 =======================================================
    /// <summary>
    /// The scan and the timeout run in parallel; if 60 seconds pass first, CheckTime stops the scan
    /// through scanUsb and shows the fail panel.
    /// </summary>
    public void InstallStartButton()
    {
       scanUsb =  StartCoroutine(InstallStartBtnCoroutine());
       timeRoop = StartCoroutine(CheckTime());
    }
    /// <summary>
    /// usb 검색
    /// </summary>
    /// <returns></returns>
    IEnumerator InstallStartBtnCoroutine()
    {
        startPanel.SetActive(false);
        searchingPanel.SetActive(true);
        StartCoroutine(LoadingAni(searchingAni));
        yield return new WaitForSeconds(1f);

        // Waits for the whole recursive walk to finish before any version is compared.
        yield return StartCoroutine(USBSearchUpdaterFile());
        Singleton<PackageManager>.Instance.OldUpdaterDelete();

        // Each filename becomes its first dotted number with the dots removed, e.g.
        // updateFile_1.2.0.zip gives "120" and updateFile_1.3.0.zip gives "130"; a name with no
        // dotted number gives null.
        List<string> listVer = updateFiles.Select(filename => ExtractVersionFromFilename(Path.GetFileName(filename))?.Replace(".", "")).ToList();
        // Convert.ToInt32 turns a null entry into 0, and DefaultIfEmpty makes Max return 0 instead
        // of throwing when no files were found; from "120" and "130" it returns 130.
        int maxVer = listVer.Select(version => Convert.ToInt32(version)).DefaultIfEmpty().Max();
        // FindIndex returns the first entry equal to the maximum, so among equal versions the
        // earliest found wins; an empty list gives -1, which leaves updateUSBPath empty.
        int IndexVer = listVer.FindIndex(version => Convert.ToInt32(version) == maxVer);
        updateUSBPath = IndexVer < 0 ? "" : updateFiles[IndexVer];

        // Every path found already matches updateFile_*, so in practice this separates "a file was
        // chosen" from the empty path.
        if (updateUSBPath.Contains("updateFile_"))
        {
            searchingText.text = string.Format("The update file\r\n" +
                                               "has been found.\r\n" +
                                               "The update will\r\n" +
                                               "proceed in a moment.\r\n\r\n" +
                                               "업데이트 파일을\r\n" +
                                               "찾았습니다.\r\n" +
                                               "잠시뒤 업데이트가\r\n" +
                                               "진행됩니다.");
            yield return new WaitForSeconds(1.5f);
            searchingPanel.SetActive(false);
            failPanel.SetActive(false);
            StopCoroutine(LoadingAni(searchingAni));
            StartCoroutine(AndroidUSBUpdate(updateUSBPath));
        }
        else
        {
            StopCoroutine(LoadingAni(searchingAni));
            searchingPanel.SetActive(false);
            failPanel.SetActive(true);
        }
    }

    /// <summary>
    /// 종료
    /// </summary>
    public void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// 검색 로딩 애니메이션
    /// </summary>
    /// <param name="gameObject">로딩 애니메이션</param>
    /// <returns></returns>
    IEnumerator LoadingAni(GameObject gameObject)
    {
        // Rotates the object clockwise at 120 degrees per second, scaled by deltaTime so speed
        // does not depend on frame rate; the loop never ends on its own.
        while (true)
        {
            yield return null;
            gameObject.transform.Rotate(0, 0, -120f * Time.deltaTime);
        }
    }

    /// <summary>
    /// 검색 한계 시간
    /// </summary>
    /// <returns></returns>
    IEnumerator CheckTime()
    {
        // Counts sixty one-second scaled waits, about a minute, before forcing the failure screen.
        float time = 0;
        do
        {
            yield return new WaitForSeconds(1f);
            time++;
        }
        while (time < 60);

        StopCoroutine(scanUsb);
        StopCoroutine(LoadingAni(searchingAni));
        searchingPanel.SetActive(false);
        failPanel.SetActive(true);
    }
    #endregion

    #region LunchUpdater_name을 업데이터 확장 파일 명으로 사용중

    /// <summary>
    /// usb 안에 updateFile.zip 얻기
    /// </summary>
    /// <returns></returns>
    IEnumerator USBSearchUpdaterFile()
    {
        // Keeps each path from being added twice within one scan, even if the walk reports it more
        // than once.
        HashSet<string> uniqueFiles = new HashSet<string>();
        yield return StartCoroutine(SearchForFileCoroutine("/storage/usb3host", "updateFile_*", (result) =>
        {
            if (uniqueFiles.Add(result))
            {
                updateFiles.Add(result);
            }
        }));
        yield return null;
    }

    /// <summary>
    /// Depth-first walk: each directory's matching files are reported before its subdirectories are
    /// visited one after another. A failure to list files or subdirectories is logged and only that
    /// part is skipped, so one unreadable folder does not end the search.
    /// </summary>
    IEnumerator SearchForFileCoroutine(string directory, string fileNamePattern, System.Action<string> callback)
    {
        string[] subDirectories = null;
        try
        {
            // GetFiles with a pattern only looks at this directory's own files; the recursion
            // below covers deeper levels.
            foreach (string file in Directory.GetFiles(directory, fileNamePattern))
            {
                callback?.Invoke(file);
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"Error accessing directory {directory}: {e.Message}");
        }

        try
        {
            subDirectories = Directory.GetDirectories(directory);
        }
        catch (Exception e)
        {
            Debug.LogError($"Error accessing directory {directory}: {e.Message}");
        }

        if (subDirectories != null)
        {
            foreach (string subDir in subDirectories)
            {
                yield return StartCoroutine(SearchForFileCoroutine(subDir, fileNamePattern, callback));
            }
        }
    }

    /// <summary>
    /// stm 통신 끝낸 후 업데이트 실행
    /// </summary>
    void STMExitAndUpdate()
    {
        Singleton<PackageManager>.Instance.UpdateRun();
    }

    /// <summary>
    /// 업데이트 실행
    /// </summary>
    /// <param name="file">파일 경로</param>
    /// <returns></returns>
    IEnumerator AndroidUSBUpdate(string file)
    {
        filePath = file;
        // Example: updateFile_1.2.3_24.zip gives "1.2.3_24", and the branch below strips it to
        // "1.2.3"; only one of the _24 or _32 suffixes is removed.
        launcherVer = Path.GetFileName(file).Replace("updateFile_", "").Replace(".zip", "");
        if (launcherVer.Contains("_24"))
        {
            launcherVer = launcherVer.Replace("_24", "");
        }
        else if (launcherVer.Contains("_32"))
        {
            launcherVer = launcherVer.Replace("_32", "");
        }
        // Appended to the label's existing text, which acts as a prefix.
        updateLauncherVer.text += launcherVer;
        updateStartPanel.SetActive(true);
        StartCoroutine(LoadingAni(updateStartPanelAni));
        // Join blocks the main thread, so no frames run while extracting; the spinner started
        // above does not turn until extraction returns.
        Thread t1 = new Thread(UnZipThread);
        t1.IsBackground = true;
        t1.Start();
        t1.Join();
        //이 조건을 추가하여, t1 스레드가 종료될 때까지 메인 스레드가 대기하도록 합니다. 이렇게 하면 UnZipThread()의 작업이 실제로 완료된 후에 디렉토리를 이동하거나 삭제할 수 있습니다


        if(!Directory.Exists(sensorDllFolderPath))
        {
            // If no sensor folder exists yet, the extracted one is moved into place; if one
            // exists, it is kept and the extracted copy is deleted.
            Directory.Move(sensorDllTempPath, sensorDllFolderPath);
        }
        else if(Directory.Exists(sensorDllTempPath))//존재하는데 temp폴더는 있는경우
        {
            //sensor_dll 디렉토리를 모두 삭제
            Directory.Delete(sensorDllTempPath, true);
        }

        // File.Move throws if the destination exists, so the old launcher APK is removed first.
        if(File.Exists(launcherPath))
        {
            File.Delete(launcherPath);
        }
        File.Move(tempLauncherPath, launcherPath);
        // Removes the update zip from the USB drive once its contents have been moved.
        File.Delete(file);
        // Serial communication is shut down and a three-second wait follows before the updater APK
        // is installed.
        Singleton<NativeInternaluart>.Instance.Disconnect();

        Singleton<NativeInternaluart>.Instance.StopSerialCheck(true);

        yield return new WaitForSeconds(3f);
        Singleton<PackageManager>.Instance.InstallApk(updaterApkPath);
        if (File.Exists(updaterApkPath))
        {
            File.Delete(updaterApkPath);//업데이트 후에 업데이터 파일 제거
        }

        STMExitAndUpdate();
    }

    /// <summary>
    /// Runs on the worker thread and touches no Unity API, only filePath and the fixed extraction
    /// folder.
    /// </summary>
    private void UnZipThread()
    {
        PackageZip packageZip = new PackageZip();
        packageZip.UnZipFile(filePath, androidUpdateLauncherPath);
    }

    /// <summary>
    /// 파일명 버전 가져오기
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    private string ExtractVersionFromFilename(string filename)
    {
        // Matches digits followed by one or more ".digits" groups, so "1.2" or "1.2.3" match but a
        // lone "24" does not; only the first match is used, e.g. updateFile_1.2.3_24.zip gives
        // "1.2.3".
        string pattern = @"\d+(\.\d+)+";
        Match match = Regex.Match(filename, pattern);

        if (match.Success)
        {
            return match.Value;
        }

        return null;
    }
    #endregion

}
