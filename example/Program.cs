// The host's part, as the engine and the launcher's scene file would do it: builds the scene, runs
// frames, taps the start button once it shows and the quit button once the fail panel shows, and
// ends when the launcher quits. `warning <sensor id>` runs the warning settings instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.NonPublic;

    public static void Main(string[] args)
    {
        if (args.Length == 2 && args[0] == "warning")
        {
            Console.WriteLine($"type {SingletonA<Warning>.Instance.type}: {SingletonA<Warning>.Instance.m_json}");
            SingletonA<Warning>.Instance.CheckSensorData(args[1]);
            Console.WriteLine($"settings: {SingletonA<Warning>.Instance.m_json}");
            Console.WriteLine("subtype: " + SingletonA<Config>.Instance.GetValueString("subtype"));
            return;
        }

        // The device's storage folders.
        Directory.CreateDirectory("/storage/emulated/0/Android/data");
        Directory.CreateDirectory("/storage/emulated/0/ATS/Temp");
        Run(BuildScene());
    }

    /// <summary>
    /// The launcher's scene: the launcher object and one object for each of its serialized fields, by name.
    /// </summary>
    public static Dictionary<string, GameObject> BuildScene()
    {
        Engine.Reset();
        GameObject launcherObject = new GameObject("launcher");
        LauncherMainScript launcher = launcherObject.AddComponent<LauncherMainScript>();
        Dictionary<string, GameObject> scene = new Dictionary<string, GameObject> { ["launcher"] = launcherObject };
        foreach (FieldInfo field in typeof(LauncherMainScript).GetFields(FIELDS).Where(f => f.IsDefined(typeof(SerializeField))))
        {
            GameObject gameObject = scene[field.Name] = new GameObject(field.Name);
            field.SetValue(launcher, field.FieldType == typeof(Text) ? gameObject.AddComponent<Text>() : gameObject);
        }

        GameObject loadingImg = scene["startLoadingImg"];
        typeof(Loading).GetField("loading_Tr", FIELDS).SetValue(loadingImg.AddComponent<Loading>(), loadingImg.transform);
        foreach (string hidden in new[] { "startBtn", "startText", "searchingPanel", "updateStartPanel", "failPanel" })
        {
            scene[hidden].SetActive(false);
        }
        return scene;
    }

    /// <summary>
    /// Runs frames until the launcher quits, tapping its buttons as they show; returns the frames run.
    /// </summary>
    public static int Run(Dictionary<string, GameObject> scene)
    {
        LauncherMainScript launcher = scene["launcher"].GetComponent<LauncherMainScript>();
        int frames = 0;
        while (Engine.Frame())
        {
            frames++;
            if (scene["startPanel"].activeSelf && scene["startBtn"].activeSelf)
            {
                launcher.InstallStartButton();
            }
            if (scene["failPanel"].activeSelf)
            {
                launcher.Quit();
            }
        }
        return frames;
    }
}
