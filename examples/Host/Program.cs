using System;
using EvdaFen;
using UnityEngine;

// The host's part of the start: builds the scene's start objects as Unity's scene holds them, and
// runs the engine stand-in's frame loop. The scene's behaviours get their fields as the scene's
// inspector values would give them.
public static class Program
{
    /// <summary>
    /// The game server's base address that the scene's application details carry.
    /// </summary>
    public static string ServerUrl;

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
        ServerUrl = (server.Contains("://") ? server : "http://" + server).TrimEnd('/') + "/";

        // Frames take real time, as on a device.
        Engine.Paced = true;
        Engine.LoadScene(BuildScene);
        Engine.RunUntil(() => Engine.HasQuit, frames);

        UserMainMenuView mainMenu = UnityEngine.Object.FindObjectOfType<UserMainMenuView>();
        if (mainMenu != null && mainMenu.ViewModel != null)
        {
            LanteFen.Models.UserModel user = mainMenu.ViewModel.UserModel;
            Debug.Log(string.Format("Host: main menu open at level {0} with {1} coins, {2} gems and {3} structures",
                user.UserData.UserLevel, user.UserData.UserCoin, user.UserData.UserGem, user.UserStructureList.Count));
        }
        return 0;
    }

    /// <summary>
    /// The start scene. Application.LoadLevel (reset, restart) builds it again.
    /// </summary>
    public static void BuildScene()
    {
        GameObject appDelegateObject = new GameObject("AppDelegate");
        LanteFenAppDelegate appDelegate = appDelegateObject.AddComponent<LanteFenAppDelegate>();
        // Enabled by AppDelegateStartup once the bundle update service has had its frames.
        appDelegate.enabled = false;
        appDelegate.ApplicationSkin = ApplicationSkin.MGR;
        appDelegate.ApplicationDetailsSettings = DetailsForEverySkin();
        appDelegateObject.AddComponent<BundleLaunchHandler>().Delegate = appDelegate;
        appDelegateObject.AddComponent<WorldLoader>();

        new GameObject("AppDelegateStartup").AddComponent<AppDelegateStartup>().AppDelegate = appDelegate;

        // The objects the start and the main menu look up by tag or type.
        Tagged("IntermediateSplashScreen");
        // The island: 50 by 50 cells from the origin, as the map's tiles lie. The camera's bounds
        // are on the layer the gestures' raycaster ignores.
        GameObject worldBoundsObject = Tagged("WorldBounds");
        worldBoundsObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        BoxCollider worldBounds = worldBoundsObject.AddComponent<BoxCollider>();
        worldBounds.center = new Vector3(IslandSize / 2f, 0f, IslandSize / 2f);
        worldBounds.size = new Vector3(IslandSize, 0f, IslandSize);
        GameObject uiCamera = Tagged("UICamera");
        uiCamera.AddComponent<Camera>();
        GameObject overlayCamera = Tagged("OverlayCamera");
        overlayCamera.AddComponent<Camera>();
        overlayCamera.AddComponent<UICamera>();
        // The main menu's coin and XP icons, to which the collect effects fly; they sit in an
        // anchor under the UI camera, whose object holds the effects.
        GameObject menuAnchor = new GameObject("MainMenuAnchor");
        menuAnchor.transform.parent = uiCamera.transform;
        Tagged("MainMenuCoinIcon").transform.parent = menuAnchor.transform;
        Tagged("MainMenuXpIcon").transform.parent = menuAnchor.transform;
        // The main menu's storage button, to which dropped and collected items fly, in a panel of
        // its own under the UI camera.
        GameObject storageContainer = Tagged("StorageButtonContainer");
        storageContainer.AddComponent<UIPanel>();
        storageContainer.transform.parent = uiCamera.transform;
        Tagged("StorageButton").transform.parent = storageContainer.transform;
        // The buttons the tutorial's mask points at: the main menu's build button, the build
        // panel's structure icon and the factory panel's craft and rush buttons.
        foreach (string button in new[] { "BuildButton", "BuildStructureIcon", "CraftButton", "CraftRushButton" })
            Tagged(button).transform.parent = menuAnchor.transform;
        // The build panel's scroll panel, whose height the panel keeps when it closes.
        Tagged("BuildPanelDragPanel");
        // The boats' routes from the sea to the pier and back.
        Route("Boat");
        Route("OrderBoat");
        new GameObject("AstarPath").AddComponent<AstarPath>();
        AIPool.Build();
        new GameObject("DevManager").AddComponent<DevManager>();
        // The structure grid lies on the island's ground, which rays of the "Grid" layer hit; its
        // tile type matrix is painted as land, its occupied matrix starts empty.
        GameObject structureGrid = new GameObject("StructureGrid");
        structureGrid.layer = LayerMask.NameToLayer("Grid");
        BoxCollider ground = structureGrid.AddComponent<BoxCollider>();
        ground.center = worldBounds.center;
        ground.size = worldBounds.size;
        StructureGrid grid = structureGrid.AddComponent<StructureGrid>();
        grid.Grid = structureGrid.AddComponent<GFRectGrid>();
        grid.OccupiedMatrix = TileMatrix("OccupiedMatrix", structureGrid);
        grid.TileTypeMatrix = TileMatrix("TileTypeMatrix", structureGrid);
        Rotorz.Tile.Brush land = ScriptableObject.CreateInstance<Rotorz.Tile.Brush>();
        land.name = "TileType_2";
        for (int row = 0; row < IslandSize; row++)
            for (int column = 0; column < IslandSize; column++)
                land.Paint(grid.TileTypeMatrix, row, column);

        // The camera rig: the pivot carries the controller, the camera view that publishes its
        // taps and holds, its gesture recognizers and their raycaster, the main camera hangs below it.
        GameObject cameraPivot = Tagged("CameraPivot");
        cameraPivot.transform.position = new Vector3(24f, 0f, 24f);
        cameraPivot.AddComponent<CameraView>();
        // A tap is at most 0.2 s long, a hold 0.5 s (the cheat's time scale slider scales both).
        cameraPivot.AddComponent<TapRecognizer>().MaxDuration = 0.2f;
        cameraPivot.AddComponent<HoldPressRecognizer>().Duration = 0.5f;
        cameraPivot.AddComponent<PinchRecognizer>();
        cameraPivot.AddComponent<TwistRecognizer>();
        cameraPivot.AddComponent<DragRecognizer>();
        GameObject mainCamera = Tagged("MainCamera");
        mainCamera.transform.parent = cameraPivot.transform;
        // It looks down at 30 degrees onto the pivot, 20 units away.
        mainCamera.transform.localPosition = new Vector3(0f, 10f, -17.32f);
        mainCamera.transform.localEulerAngles = new Vector3(30f, 0f, 0f);
        cameraPivot.AddComponent<CameraController>().cameras = new[] { mainCamera.AddComponent<Camera>() };
        mainCamera.AddComponent<ScreenCapturer>();
        // The recognizers share the pivot's raycaster.
        ScreenRaycaster raycaster = cameraPivot.AddComponent<ScreenRaycaster>();
        raycaster.IgnoreLayerMask = 1 << worldBoundsObject.layer;
        foreach (GestureRecognizer recognizer in cameraPivot.GetComponents<GestureRecognizer>())
            recognizer.Raycaster = raycaster;
    }

    /// <summary>
    /// The delegate indexes its details by skin, so every skin has an entry, in skin order. The
    /// ad, tracking and poll services get keys so that they are registered; their SDKs report
    /// themselves not available.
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
                ApplicationVersion = "1.68.0",
                BuildVersion = "1",
                ServerUrl = ServerUrl,
                EmailInfo = new EmailInfo(),
                ChartboostInfo = new ChartboostInfo { AppId = "host", AppSignature = "host" },
                TapjoyInfo = new TapjoyInfo { AppId = "host" },
                AdColonyInfo = new AdColonyInfo { AppId = "host", ZoneIds = new[] { "host" } },
                PolljoyInfo = new PolljoyInfo { AppId = "host" },
                AdjustInfo = new AdjustInfo { AppToken = "host", OpenudidUniqueToken = "host" }
            };
        }
        return details;
    }

    const int IslandSize = 50;

    static Rotorz.Tile.TileSystem TileMatrix(string name, GameObject parent)
    {
        GameObject matrix = new GameObject(name);
        matrix.transform.parent = parent.transform;
        Rotorz.Tile.TileSystem system = matrix.AddComponent<Rotorz.Tile.TileSystem>();
        system.CreateSystem(1f, 1f, 1f, IslandSize, IslandSize, IslandSize, IslandSize);
        return system;
    }

    static void Route(string vehicleName)
    {
        GameObject route = new GameObject("Route_" + vehicleName);
        Vector3[][] legs = { new[] { new Vector3(40f, 0f, 3f), new Vector3(32f, 0f, 4f), new Vector3(24f, 0f, 3f) },
                             new[] { new Vector3(24f, 0f, 3f), new Vector3(32f, 0f, 2f), new Vector3(40f, 0f, 3f) } };
        string[] names = { "RouteIn", "RouteOut" };
        for (int i = 0; i < names.Length; i++)
        {
            Transform leg = new GameObject(names[i]).transform;
            leg.parent = route.transform;
            foreach (Vector3 point in legs[i])
            {
                Transform waypoint = new GameObject("Point").transform;
                waypoint.parent = leg;
                waypoint.position = point;
            }
        }
    }

    static GameObject Tagged(string tag)
    {
        GameObject go = new GameObject(tag);
        go.tag = tag;
        return go;
    }
}
