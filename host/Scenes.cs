// The scene setups the host registers with the engine stand-in: each builds the objects a scene
// file would hold, wires their serialized fields and sets their inspector values.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>Length in seconds of the intro clip that the Intro animator plays (the clip is art, not here).</summary>
    public const float IntroClipLength = 20f;

    /// <summary>A first scene other than the boot route (null: LoadingScene routes to Intro or MainGame).</summary>
    public static string FirstScene;

    public static void Register()
    {
        EngineLoop.RegisterScene(HostApp.BootScene, Boot);
        EngineLoop.RegisterScene("Intro", Intro);
        EngineLoop.RegisterScene("MainGame", MainGame);
        EngineLoop.RegisterScene(TutorialSceneName, TutorialScene);
        EngineLoop.RegisterScene("StageScene", StageScene);
        ShipPrefabs();
        WorldPrefabs();
        UIPrefabs();
    }

    /// <summary>MainGame: the managers and ship side, the world, then the UI; the roots wake in that order.</summary>
    static void MainGame()
    {
        var r = new MainGameRefs();
        MainGameManagers(r);
        MainGameWorld(r);
        MainGameUI(r);
        Activate();
    }

    /// <summary>The boot scene: LoadingScene and the managers that live on (DontDestroyOnLoad).</summary>
    static void Boot()
    {
        // ICloudManager lives beside PlayerInfo, which subscribes to it at Start and lives on.
        var player = Root("PlayerInfo");
        player.AddComponent<ICloudManager>();
        player.AddComponent<PlayerInfo>();

        var audio = Root("_AudioMananger");
        Child<AudioSource>(audio, "_SFXSource").playOnAwake = false;
        Child<AudioSource>(audio, "_SFXSource2").playOnAwake = false;
        Fill(audio.AddComponent<AudioManager>());

        var iap = Root("IapManager");
        iap.AddComponent<Percent.PercentTracker>();
        Data(iap.AddComponent<IapManager>(), "Host/IapManager");

        var language = Root("LanguageManager").AddComponent<LanguageManager>();
        Set(language, "localizationSheetData", Resources.Load<Localization>("Data/Localization"));
        language.mode = LanguageMode.AUTO;
        language.defaultLanguage = SystemLanguage.English;
        language.fonts = new[] { Font(SystemLanguage.English), Font(SystemLanguage.Korean) };
        // No words baked in the inspector: Awake builds them from the Localization sheet.

        ObjectPools();
        // The host may start another first scene (the tutorial scene) after the boot objects.
        if (FirstScene == null) Root("LoadingScene").AddComponent<LoadingScene>();
        else UnityEngine.SceneManagement.SceneManager.LoadScene(FirstScene);
        Activate();
    }

    static LanguageManager.Fonts Font(SystemLanguage lang)
    {
        return new LanguageManager.Fonts { lang = lang, font = new Font { name = "Font_" + lang } };
    }

    static T[] Many<T>(GameObject parent, string name, int count) where T : Component
    {
        var items = new T[count];
        for (int i = 0; i < count; i++) items[i] = Child<T>(parent, name + i);
        return items;
    }

    /// <summary>The intro cinematic: its animator plays a blank clip of IntroClipLength seconds.</summary>
    static void Intro()
    {
        var root = Root("Intro");
        root.AddComponent<Animator>().clipLength = IntroClipLength;
        var intro = root.AddComponent<Intro>();
        intro.krakenLegOne = KrakenLeg(root, "KrakenLegOne");
        intro.krakenLegTwo = KrakenLeg(root, "KrakenLegTwo");
        intro.turtleLeaf = new[] { TurtleLeaf(root, "TurtleLeaf0"), TurtleLeaf(root, "TurtleLeaf1") };
        intro.ptcl_pirate_fire_R = Many<ParticleSystem>(root, "PirateFireR", 3);
        intro.ptcl_pirate_fire_L = Many<ParticleSystem>(root, "PirateFireL", 3);
        intro.ptcl_navy_fire_R = Many<ParticleSystem>(root, "NavyFireR", 3);
        intro.ptcl_navy_fire_L = Many<ParticleSystem>(root, "NavyFireL", 3);
        intro.ptcl_player0_burn = Many<ParticleSystem>(root, "Player0Burn", 3);
        intro.ptcl_player1_burn = Many<ParticleSystem>(root, "Player1Burn", 3);
        intro.ptcl_player2_burn = Many<ParticleSystem>(root, "Player2Burn", 3);
        intro.ptcl_player3_burn = Many<ParticleSystem>(root, "Player3Burn", 3);
        intro.ptcl_navy0_burn = Many<ParticleSystem>(root, "Navy0Burn", 3);
        intro.ptcl_navy1_burn = Many<ParticleSystem>(root, "Navy1Burn", 3);
        intro.ptcl_navy2_burn = Many<ParticleSystem>(root, "Navy2Burn", 3);
        intro.ptcl_navy3_burn = Many<ParticleSystem>(root, "Navy3Burn", 3);
        intro.ptcl_burn = Many<ParticleSystem>(root, "Burn", 3);
        Fill(intro);
        Activate();
    }

    static KrakenLeg KrakenLeg(GameObject parent, string name)
    {
        var go = Child(parent, name);
        go.AddComponent<Health>();
        Child<Animator>(go, "Model");
        var leg = go.AddComponent<KrakenLeg>();
        Fill(leg);
        return leg;
    }

    static TurtleLeaf TurtleLeaf(GameObject parent, string name)
    {
        var go = Child(parent, name);
        go.AddComponent<Animator>();
        Child<SphereCollider>(go, "WaterSplash03");
        Child(go, "warning");
        var leaf = go.AddComponent<TurtleLeaf>();
        Set(leaf, "myHit", Child<Hit>(go, "Hit"));
        return leaf;
    }
}
