using System;
using System.Reflection;
using EvdaFen;
using UnityEngine;

// The host's part of the start: builds the scene's start objects as Unity's scene holds them, and
// runs the engine stand-in's frame loop. The scene's behaviours are named by class, as a scene
// file names them, and their fields are filled as the scene's inspector values would be.
public static class Program
{
    static readonly Assembly Game = typeof(ApplicationDetails).Assembly;

    static string serverUrl;

    /// <summary>
    /// Arguments: [SERVER] [--frames N]. SERVER is the game server's address (default
    /// $LANTEFEN_SERVER, else 127.0.0.1:8080); without --frames the game runs until it quits.
    /// </summary>
    public static int Main(string[] args)
    {
        string server = Environment.GetEnvironmentVariable("LANTEFEN_SERVER");
        int frames = int.MaxValue;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--frames" && i + 1 < args.Length)
                frames = int.Parse(args[++i]);
            else
                server = args[i];
        }
        if (string.IsNullOrEmpty(server))
            server = "127.0.0.1:8080";
        serverUrl = (server.Contains("://") ? server : "http://" + server).TrimEnd('/') + "/";

        Engine.LoadScene(BuildScene);
        Engine.RunUntil(() => Engine.HasQuit, frames);
        return 0;
    }

    /// <summary>
    /// The start scene. Application.LoadLevel (reset, restart) builds it again.
    /// </summary>
    static void BuildScene()
    {
        GameObject appDelegateObject = new GameObject("AppDelegate");
        Component appDelegate = Add(appDelegateObject, "LanteFenAppDelegate");
        if (appDelegate != null)
        {
            // Enabled by AppDelegateStartup once the bundle update service has had its frames.
            ((Behaviour)appDelegate).enabled = false;
            Set(appDelegate, "ApplicationSkin", ApplicationSkin.MGR);
            Set(appDelegate, "ApplicationDetailsSettings", DetailsForEverySkin());
        }
        Component bundleLaunchHandler = Add(appDelegateObject, "BundleLaunchHandler");
        if (bundleLaunchHandler != null)
            Set(bundleLaunchHandler, "Delegate", appDelegate);
        Add(appDelegateObject, "WorldLoader");

        Component startup = Add(new GameObject("AppDelegateStartup"), "AppDelegateStartup");
        if (startup != null)
            Set(startup, "AppDelegate", appDelegate);

        // The objects the start looks up by tag.
        Tagged("IntermediateSplashScreen");
        Add(Tagged("CameraPivot"), "CameraController");
        Tagged("WorldBounds").AddComponent<BoxCollider>();
        Tagged("UICamera").AddComponent<Camera>();
        Tagged("OverlayCamera").AddComponent<Camera>();
    }

    /// <summary>
    /// The delegate indexes its details by skin, so every skin has an entry, in skin order. The
    /// ad and poll services get keys so that they are registered; their SDKs report themselves
    /// not available.
    /// </summary>
    static EvdaFenApplicationDetails[] DetailsForEverySkin()
    {
        Array skins = Enum.GetValues(typeof(ApplicationSkin));
        EvdaFenApplicationDetails[] details = new EvdaFenApplicationDetails[skins.Length];
        foreach (ApplicationSkin skin in skins)
        {
            details[(int)skin] = new EvdaFenApplicationDetails
            {
                AppId = "mgr",
                ApplicationVersion = "1.36.0",
                BuildVersion = "1",
                ServerUrl = serverUrl,
                EmailInfo = new EmailInfo(),
                ChartboostInfo = new ChartboostInfo { AppId = "host", AppSignature = "host" },
                TapjoyInfo = new TapjoyInfo { AppId = "host" },
                AdColonyInfo = new AdColonyInfo { AppId = "host", ZoneIds = new[] { "host" } },
                PolljoyInfo = new PolljoyInfo { AppId = "host" }
            };
        }
        return details;
    }

    static GameObject Tagged(string tag)
    {
        GameObject go = new GameObject(tag);
        go.tag = tag;
        return go;
    }

    static Component Add(GameObject go, string className)
    {
        Type type = Game.GetType(className);
        if (type == null)
        {
            Debug.LogError("Host: " + className + " is not in the build; the scene goes without it");
            return null;
        }
        return go.AddComponent(type);
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field).SetValue(target, value);
    }
}
