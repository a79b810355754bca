/*
 * The start. Unity keeps the scene and the prefabs as asset files; here they are built in code.
 * LoadScene first registers the prefabs the scripts load (Resources paths, and the names that
 * asset bundles list), then builds the scene. Prefabs are made inactive, so their scripts do not
 * wake (a prefab asset never does), and Resources.Register turns them into assets. Scene objects
 * wake as their components are added, so the order below is the order their Awake calls need.
 * Scene objects carry names from the keep-list of ISARManager.ClearAsset, so a theme destroy
 * keeps them. Art is a blank placeholder.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class ISARStart
{
    // Bundle asset names of the weather effects, in ISARWeatherController.WeatherType order.
    private static readonly string[] weatherNames = new string[] {
        "vfx_Overcast", "vfx_Cloudy", "vfx_Sunny", "vfx_RainLight", "vfx_RainMedium",
        "vfx_RainStorm", "vfx_ThunderShower", "vfx_SnowLight", "vfx_SnowGreat", "vfx_RainAndSnow",
        "vfx_HailStone", "vfx_Fog", "vfx_HazeLight", "vfx_HazeMedium", "vfx_HazeHeavy"
    };

    // Unity's plane primitive: 10 x 10 units in x/z, facing +y (the scripts scale by size / 10).
    private static Mesh planeMesh;

    public static void LoadScene()
    {
        planeMesh = new Mesh();
        planeMesh.name = "Plane";
        planeMesh.bounds = new Bounds(Vector3.zero, new Vector3(10f, 0f, 10f));

        RegisterPrefabs();
        BuildScene();
    }

    private static void RegisterPrefabs()
    {
        Resources.Register("RedPacketImage", Art("RedPacketImage"));
        Resources.Register("Sound/ancherEffectSound", Clip("ancherEffectSound"));

        // Widget media objects (the theme's widget prefab fields); each is tapped through MouseClick.
        GameObject image = Register("ImageWidget", Widget("ImageWidget"));
        Register("VideoIcon", Widget("VideoIcon"));
        Register("SequenceWidget", Widget("SequenceWidget"));

        GameObject gif = Widget("GifWidget");
        gif.AddComponent<GIFPlayBehaviour>();
        Register("GifWidget", gif);

        GameObject video = Widget("VideoWidget");
        ISARVideoPlayer videoPlayer = video.AddComponent<ISARVideoPlayer>();
        videoPlayer.m_playTexture = Art("VideoPlay");
        videoPlayer.m_busyTexture = Art("VideoBusy");
        videoPlayer.m_errorTexture = Art("VideoError");
        Register("VideoWidget", video);

        GameObject alphaVideo = Widget("TransparentVideoObject");
        alphaVideo.AddComponent<ISARAlphaVideoPlayer>();
        Register("TransparentVideoObject", alphaVideo);

        GameObject music = Widget("MusicWidget");
        music.AddComponent<ISARMusicPlayer>();
        Register("MusicWidget", music);

        // The red packet: the app sends LoadGame/PauseRedPacket to "RedPacketWidget(Clone)".
        // GameController is added when the game starts; MeshCollider and MouseClick are removed then.
        GameObject redPacket = Flat(Prefab("RedPacketWidget"), false);
        redPacket.tag = "RedPacket";
        redPacket.AddComponent<MeshCollider>();
        redPacket.AddComponent<MouseClick>();
        Register("RedPacketWidget", redPacket);

        GameObject dialog = Flat(Prefab("DialogPrefad"), false);
        dialog.AddComponent<ISARDialogPrefadComponent>();
        Register("DialogPrefad", dialog);

        // Theme, page and widget managers.
        GameObject theme = Prefab("ARTheme");
        Flat(Child(theme, "ImageWidget"), true);
        ISARThemeDerivedManager themeManager = theme.AddComponent<ISARThemeDerivedManager>();
        themeManager.mImageWidgetObject = image;
        themeManager.GifWidgetObject = gif;
        themeManager.VideoWidgetObject = video;
        themeManager.TransparentVideoObject = alphaVideo;
        themeManager.MusicWidgetObject = music;
        themeManager.RedPacketWidgetObject = redPacket;
        Register("ARTheme", theme);

        GameObject widget = Prefab("ARWidget");
        widget.AddComponent<ISARWidgetDerivedManager>();
        Register("ARWidget", widget);

        GameObject page = Prefab("ARPage");
        ISARPageDerivedManager pageManager = page.AddComponent<ISARPageDerivedManager>();
        pageManager.widgetRObject = widget;
        pageManager.widgetsArray = new List<GameObject>(); // Unity serializes a list as empty, never null
        pageManager.pageID = string.Empty;
        Register("ARPage", page);

        // Loading effect and its three stages (begin, percentage, end).
        GameObject loadEffect = Prefab("LoadEffect");
        ISARLoadEffectShow loadEffectShow = loadEffect.AddComponent<ISARLoadEffectShow>();
        GameObject middle = Look(Prefab("LoadEffectMiddle"));
        middle.AddComponent<ISARPercentVal>();
        Child(middle, "PercentText").AddComponent<Text>();
        loadEffectShow.effectList.Add(Register("Prefad/LoadEffectBegin", Look(Prefab("LoadEffectBegin"))));
        loadEffectShow.effectList.Add(Register("Prefad/LoadEffectMiddle", middle));
        loadEffectShow.effectList.Add(Register("Prefad/LoadEffectEnd", Look(Prefab("LoadEffectEnd"))));
        Register("Prefad/LoadEffect", loadEffect);

        // Markerless hit plane: tapped only through the "slamhit" layer, which other rays skip.
        GameObject slamPlane = Prefab("SLAMCheckHitPlane");
        slamPlane.tag = "SLAMCheckHitPlane";
        slamPlane.layer = LayerMask.NameToLayer("slamhit");
        slamPlane.transform.localScale = new Vector3(1000f, 1f, 1000f);
        slamPlane.AddComponent<BoxCollider>().size = new Vector3(10f, 0f, 10f);
        Register("Prefad/SLAMCheckHitPlane", slamPlane);

        GameObject arrow = Prefab("directionArrowUI");
        GameObject arrowImage = new GameObject("arrowImg");
        arrowImage.AddComponent<RectTransform>().sizeDelta = new Vector2(128f, 128f);
        arrowImage.transform.SetParent(arrow.transform, false);
        Register("Prefad/directionArrowUI", arrow);

        // Anchor reticle: RaycastAutoEvent reads the screen position of "Canvas/raycastUI0".
        GameObject raycastUI = Prefab("raycastUI");
        raycastUI.AddComponent<AudioSource>().playOnAwake = false;
        raycastUI.AddComponent<AncherControl>();
        GameObject canvas = Child(raycastUI, "Canvas");
        canvas.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        for (int i = 0; i < 3; i++)
        {
            Child(canvas, "raycastUI" + i);
        }
        Register("Prefad/raycastUI", raycastUI);

        GameObject ancherEffect = Look(Prefab("ancherEffect"));
        ancherEffect.AddComponent<FrameAnimControl>();
        Register("Prefad/ancherEffect", ancherEffect);

        // An example model, for a model bundle to list: "hsani" in its name marks an animated
        // model (ISARWidgetDerivedManager); clips ani_0 and ani_1; one material, "body".
        GameObject model = Look(Prefab("hsani_box"));
        model.GetComponent<MeshRenderer>().sharedMaterial.name = "body";
        model.AddComponent<BoxCollider>();
        Animation modelAnimation = model.AddComponent<Animation>();
        for (int i = 0; i < 2; i++)
        {
            modelAnimation.AddClip(new AnimationClip(), "ani_" + i);
        }
        Register("hsani_box", model);

        RegisterRedPacketGame();

        foreach (string weatherName in weatherNames)
        {
            GameObject effect = Prefab(weatherName);
            effect.AddComponent<AudioSource>().clip = Clip(weatherName);
            Register(weatherName, effect);
        }
    }

    // What the red-packet game's bundle lists: CirclePrefad, GoldGamePrefad, zhezhaoObj.
    private static void RegisterRedPacketGame()
    {
        GameObject circle = Flat(Prefab("CirclePrefad"), true);
        circle.AddComponent<AudioSource>();
        Sound sound = circle.AddComponent<Sound>();
        for (int i = 0; i < 3; i++)
        {
            sound.soundList.Add(Clip("CatchSound" + i));
        }
        circle.AddComponent<CircleController>();
        Register("CirclePrefad", circle);

        GameObject game = Prefab("GoldGamePrefad");
        game.AddComponent<AudioSource>();
        MainController mainController = game.AddComponent<MainController>();
        mainController.liziEffect = Look(Child(game, "liziEffect"));
        mainController.yanhuaEffect = Register("GoldGamePrefad/yanhuaEffect", Look(Prefab("yanhuaEffect")));
        for (int i = 0; i < 3; i++)
        {
            GameObject gold = Look(Prefab("Gold" + i));
            gold.AddComponent<BoxCollider>();
            gold.AddComponent<Gold>();
            mainController.modelList.Add(Register("GoldGamePrefad/Gold" + i, gold));
            mainController.effectList.Add(Register("GoldGamePrefad/Countdown" + i, Look(Prefab("Countdown" + i))));
        }
        Register("GoldGamePrefad", game);

        Register("zhezhaoObj", Flat(Prefab("zhezhaoObj"), false));
    }

    private static void BuildScene()
    {
        GameObject arCamera = new GameObject("ISARCamera");
        arCamera.tag = "MainCamera";
        Camera camera = arCamera.AddComponent<Camera>();
        Child(arCamera, "Light").AddComponent<Light>();

        // Camera image plane in front of the camera, filling the view; "Plane" is restyled by weather.
        GameObject background = Child(arCamera, "CameraBackground");
        float distance = 900f;
        float size = 2f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) / 10f;
        background.transform.localPosition = new Vector3(0f, 0f, distance);
        background.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
        background.transform.localScale = new Vector3(size, 1f, size);
        Flat(background, false).AddComponent<CameraPlaneBehaviour>();
        // The negative effect swaps the camera image's material ("VideoMaterial" when off).
        background.AddComponent<PuPianEffectBehaviour>();
        Flat(Child(background, "Plane"), false);

        // Scanning effect: ISARCameraEffectBehaviour shows or hides its children ("Sphere" is a
        // keep-list name). Instance is set in its Awake, before ISARManager.Start calls ScanEnable.
        GameObject scan = Child(arCamera, "Sphere");
        scan.transform.localPosition = new Vector3(0f, 0f, 100f);
        scan.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
        GameObject scanPart = Flat(Child(scan, "Sphere"), false);
        scanPart.SetActive(false);
        scan.AddComponent<ISARCameraEffectBehaviour>();

        // ISARBehaviour.Awake takes the Camera; ISARManager.Start finds the "Light" child.
        arCamera.AddComponent<ISARDerivedBehaviour>();
        ISARDerivedManager manager = arCamera.AddComponent<ISARDerivedManager>();
        manager.soundEffectList.Add(Clip("DefaultSound"));
        manager.soundEffectList.Add(Clip("RecognitionSuccessSound"));
        arCamera.AddComponent<DataSetLoadBehaviour>();
        arCamera.AddComponent<YXSLAMVARBehaviour>();
        arCamera.AddComponent<ArrowManager>();
        arCamera.AddComponent<BlurControlBehaviour>();

        // Touch input, on a keep-list name; FingerUtils adds RaycastAutoEvent beside itself.
        new GameObject("EventSystem").AddComponent<FingerUtils>();
    }

    // ---------------- building blocks ----------------

    // A prefab under construction: inactive until Resources.Register makes it an asset.
    private static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    // Parented at once, so the scripts of a prefab's child do not wake either.
    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    private static GameObject Register(string path, GameObject prefab)
    {
        Resources.Register(path, prefab);
        return prefab;
    }

    // A renderer with a blank material (shared: each instance gets its own copy on first use).
    private static GameObject Look(GameObject go)
    {
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        return go;
    }

    // A plane as Unity's primitive, optionally with a collider of the same extent.
    private static GameObject Flat(GameObject go, bool withCollider)
    {
        go.AddComponent<MeshFilter>().mesh = planeMesh;
        Look(go);
        if (withCollider)
        {
            go.AddComponent<BoxCollider>().size = new Vector3(10f, 0f, 10f);
        }
        return go;
    }

    // A widget media object: a tappable plane.
    private static GameObject Widget(string name)
    {
        GameObject go = Flat(Prefab(name), true);
        go.AddComponent<MouseClick>();
        return go;
    }

    private static Texture2D Art(string name)
    {
        Texture2D texture = new Texture2D(2, 2);
        texture.name = name;
        return texture;
    }

    private static AudioClip Clip(string name)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        return clip;
    }
}
