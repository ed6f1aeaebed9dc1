// The start: the host's part that Unity plays. It sets up each scene's objects in code, as the scene files
// and the inspector would, runs the frames, and turns typed commands into the keys and clicks Unity routes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public static class Play
{
    /// <summary>
    /// Made once in Begin and handed to every Game scene built after it, so whatever the game
    /// writes into these stats stays across a restart or a return from the menu.
    /// </summary>
    static PlayerStats playerStats;
    static EnemyStats enemyStats;
    public static VolumeProfile Profile;
    // What the commands and the status line reach, set up with each scene.
    static MainMenu menu;
    static Slider slider;
    static TextMeshProUGUI progress, continueText;
    static PlayerInput input;
    static Camera cam;
    static CinemachineVirtualCamera virtualCamera;
    static PauseMenu pauseMenu;
    static Dictionary<string, Button> buttons;
    static Image healthBar;
    static CanvasGroup prompt, crosshair;
    static GameObject gate;
    static GameOver gameOver;

    /// <summary>
    /// Prints the first status, then runs one command per input line and prints the status it
    /// returns; the loop ends at end of input, or once Host.Quit has been set, which is checked
    /// before each read.
    /// </summary>
    public static void Main()
    {
        Begin();
        Console.WriteLine(Status());
        for (string line; !Host.Quit && (line = Console.ReadLine()) != null;)
            Console.WriteLine(Command(line));
    }

    // Loads "Main Menu" and runs its first frame; the assets are made once, as Unity's outlive scenes.
    public static void Begin()
    {
        // Invariant culture keeps numbers written with a dot on any machine, such as the bar's
        // 0.## value in the status line.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        playerStats = new PlayerStats { name = "PlayerStats", health = 100, damage = 50 };
        enemyStats = new EnemyStats { name = "EnemyStats" };
        Profile = new VolumeProfile { name = "Post Processing" };
        Profile.components.Add(new Vignette());
        // Each builder runs when Host loads its scene; the GameOver scene holds only the GameOver
        // object, and Ending holds nothing, so its status is its name alone.
        Host.Scenes["Main Menu"] = MainMenuScene;
        Host.Scenes["Game"] = GameScene;
        Host.Scenes["GameOver"] = () => gameOver = new GameObject("Game Over").AddComponent<GameOver>();
        Host.Scenes["Ending"] = () => { };
        Host.Load("Main Menu");
        // Load has already woken the menu's objects; this first frame gives them Start before any
        // command arrives.
        Host.Frame();
    }

    // One typed line: the key or click it stands for, then a frame (wait runs its own); returns the status line.
    public static string Command(string line)
    {
        // Every word after the first must parse as a float, or nothing runs and the reply names
        // that word; "volume 50" gives the numbers [50].
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return Status();
        var numbers = new List<float>();
        foreach (var word in words.Skip(1))
            if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) numbers.Add(number);
            else return $"not a number: {word}";
        if (words[0] == "wait" && numbers.Count == 1)
        {
            // Seconds become frames of Time.deltaTime: wait 1 at 0.02 gives 50 frames, while half
            // a frame or less, or a negative wait, rounds to none; "wait" with no number or with
            // two falls through to Find and is refused.
            for (int frames = (int)MathF.Round(numbers[0] / Time.deltaTime); frames > 0; frames--) Host.Frame();
            return Status();
        }
        var action = Find(words[0], numbers);
        if (action == null) return $"no \"{string.Join(' ', words)}\" on this screen ({Host.SceneName})";
        // Host.Frame runs the action after Start and before FixedUpdate, inside Guard, so a throw
        // is logged to the error stream and the frame still completes.
        Host.Frame(action);
        return Status();
    }

    /// <summary>
    /// Matches on scene, command and how many numbers came with it, so a known command with the
    /// wrong count, or on another screen, yields null and Command's refusal; the when clauses make
    /// resume, save, load, main and exit exist only while the game is paused.
    /// </summary>
    static Action Find(string command, List<float> n) => (Host.SceneName, command, n.Count) switch
    {
        ("Main Menu", "start", 0) => menu.StartGame,
        ("Main Menu", "volume", 1) => () =>
        {
            // The slider clamps to its range, so "volume 150" stores 100, the maxValue set in
            // MainMenuScene, before SaveSetting runs.
            slider.value = n[0];
            menu.SaveSetting();
        },
        ("Main Menu", "quit", 0) => menu.QuitGame,
        ("Main Menu", "continue", 0) => () => Click("Continue"),
        ("Game", "move", 2) => () =>
        {
            // "move 0 0" sends only the canceled phase; any other pair, such as "move 0 1", sends
            // started and then performed with that vector.
            if (n[0] == 0 && n[1] == 0) input.Release("Move", new Vector2(0, 0));
            else input.Press("Move", new Vector2(n[0], n[1]));
        },
        ("Game", "look", 1) => () =>
        {
            // Sets a yaw of n degrees about the vertical axis; while the virtual camera is
            // disabled the command still uses a frame but changes nothing.
            if (virtualCamera.enabled) cam.transform.rotation = Quaternion.Euler(0, n[0], 0);
        },
        ("Game", "fire" or "dash" or "interact" or "pause", 0) => () => Click(char.ToUpper(command[0]) + command[1..]),
        ("Game", "resume", 0) when GameManager.Manager.IsPaused => pauseMenu.Resume,
        ("Game", "save" or "load" or "main" or "exit", 0) when GameManager.Manager.IsPaused => () => pauseMenu.ButtonPress(buttons[command]),
        ("GameOver", "restart", 0) => gameOver.Restart,
        ("GameOver", "main", 0) => gameOver.MainMenu,
        ("GameOver", "quit", 0) => gameOver.Quit,
        _ => null,
    };

    /// <summary>
    /// Press sends started and performed, Release sends canceled, all within one frame and only to
    /// methods bound in the current action map; with nothing bound there, nothing happens.
    /// </summary>
    static void Click(string action)
    {
        input.Press(action);
        input.Release(action);
    }

    /// <summary>
    /// An empty loading text means no load has begun, so that part is left out; a scene with no
    /// case of its own shows its name only.
    /// </summary>
    public static string Status() => Host.SceneName switch
    {
        "Main Menu" => $"Main Menu | volume {slider.value}" + (progress.text == "" ? "" : $" | loading {progress.text}")
            + (continueText.enabled ? " | press any key to continue" : ""),
        "Game" => GameStatus(),
        "GameOver" => $"GameOver | {CursorStatus()}",
        var scene => scene,
    };

    static string GameStatus()
    {
        var manager = GameManager.Manager;
        var player = manager.PlayerController.transform;
        // The spider template is inactive, so the activeSelf test leaves it out and lists only the
        // positions of live spiders.
        var spiders = Host.Objects.Where(o => o.activeSelf && o.GetComponent<EnemyBehaviour>() != null).Select(o => " " + o.transform.position);
        // The key reads "in reach" while the prompt is visible; the gate reads open once its
        // object has left Host.Objects, which happens at the end of the frame it is destroyed in.
        return $"Game | at {player.position} facing {player.eulerAngles.y:0} | health {manager.Character.Health} bar {healthBar.fillAmount:0.##}"
            + $" | key {(manager.PlayerController.HasKey ? "held" : prompt.alpha > 0 ? "in reach: interact" : "not held")}"
            + $" | crosshair {(crosshair.gameObject.activeSelf && crosshair.alpha > 0 ? "shown" : "hidden")}"
            + $" | enemies {manager.EnemyCounter}{string.Concat(spiders)} | gate {(Host.Objects.Contains(gate) ? "shut" : "open")}"
            + $" | {(manager.IsPaused ? "paused, menu shown" : "playing")} | {CursorStatus()}";
    }

    static string CursorStatus() => $"cursor {Cursor.lockState}, {(Cursor.visible ? "shown" : "hidden")}";

    /// <summary>
    /// Both builders make their objects in code before Host wakes them, so every field is set
    /// before any Awake runs.
    /// </summary>
    static void MainMenuScene()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
        var canvas = new GameObject("Main Menu");
        // Fields are set in the order given: maxValue comes first, because value is clamped to the
        // range, and 100 set under the default maximum of 1 would store 1.
        slider = Add<Slider>(canvas, ("maxValue", 100f), ("value", 100f));
        menu = Add<MainMenu>(canvas, ("slider", slider), ("audioSource", canvas.AddComponent<AudioSource>()));
        var loading = new GameObject("Loading Screen");
        (progress, continueText) = (loading.AddComponent<TextMeshProUGUI>(), Add<TextMeshProUGUI>(loading, ("enabled", false)));
        var screen = Add<LoadingScreen>(loading, ("progressBar", loading.AddComponent<Image>()), ("progress", progress), ("continueText", continueText));
        // This PlayerInput starts on the UI map, where Continue is bound; the Game scene's
        // PlayerInput keeps the default Player map.
        input = Add<PlayerInput>(loading, ("currentActionMap", "UI"));
        input.Bind("UI", "Continue", screen.Continue);
        AudioManager();
    }

    static void GameScene()
    {
        // Place gives the player a solid sphere of radius 0.5 at the origin.
        var player = Place("Player", 0, 0, 0.5f, tag: "Player");
        var body = player.AddComponent<Rigidbody>();
        input = player.AddComponent<PlayerInput>();
        cam = new GameObject("Main Camera").AddComponent<Camera>();
        var bullet = new GameObject("Soul Bullet");
        // Inactive, so this template is never woken or updated itself.
        bullet.SetActive(false);
        Add<SoulBullet>(bullet, ("body", bullet.AddComponent<Rigidbody>()));
        // rayCaster and rayDir both get the player object itself, and stats and Stats both get the
        // shared PlayerStats; Set looks each name up as a field first, then as a property.
        var controller = Add<PlayerController>(player, ("cam", cam), ("rayCaster", player), ("rayDir", player), ("soulParticle", bullet),
            ("instanciation", player.transform), ("stats", playerStats), ("Stats", playerStats));
        var bar = new GameObject("Health Bar");
        healthBar = bar.AddComponent<Image>();
        Add<Character>(player, ("healthBar", healthBar), ("prof", Profile), ("audio", player.AddComponent<AudioSource>()),
            ("clip", new AudioClip { name = "hit" }), ("Stats", playerStats));

        virtualCamera = new GameObject("Virtual Camera").AddComponent<CinemachineVirtualCamera>();
        virtualCamera.gameObject.AddComponent<CinemachineBasicMultiChannelPerlin>();
        Add<CameraShake>(virtualCamera.gameObject, ("cam", virtualCamera));

        crosshair = new GameObject("Crosshair").AddComponent<CanvasGroup>();
        // One Button per pause-menu command word, shared by PauseMenu's fields and by the save,
        // load, main and exit commands.
        buttons = new[] { "exit", "main", "save", "load" }.ToDictionary(name => name, name => new GameObject(name).AddComponent<Button>());
        var menuGroup = Add<CanvasGroup>(new GameObject("Pause Menu"), ("alpha", 0f));
        pauseMenu = Add<PauseMenu>(menuGroup.gameObject, ("group", menuGroup), ("healthBar", bar.AddComponent<CanvasGroup>()), ("crosshair", crosshair.gameObject),
            ("body", body), ("virtualCamera", virtualCamera), ("exit", buttons["exit"]), ("main", buttons["main"]),
            ("save", buttons["save"]), ("load", buttons["load"]), ("playerStats", playerStats));

        prompt = Add<CanvasGroup>(new GameObject("Interact Prompt"), ("alpha", 0f));
        // The key is a trigger sphere of radius 1 at z 5, with the prompt and crosshair it works
        // on.
        var key = Add<Interactable>(Place("Key", 0, 5, 1, trigger: true), ("interactText", prompt), ("crosshair", crosshair));

        // The spider is a template: inactive, with a solid sphere of 0.5 from Place and a second,
        // trigger sphere of radius 2 added below.
        var spider = Place("Spider", 0, 0, 0.5f, tag: "Enemy");
        spider.SetActive(false);
        Add<SphereCollider>(spider, ("radius", 2f), ("isTrigger", true));
        Add<NavMeshAgent>(spider, ("stoppingDistance", 1.5f));
        var enemy = Add<EnemyBehaviour>(spider, ("stats", enemyStats), ("source", spider.AddComponent<AudioSource>()),
            ("clip", new AudioClip { name = "death" }), ("animator", spider.AddComponent<Animator>()));
        Add<Detector>(spider, ("behaviour", enemy));
        // SpawnManager gets the template and two spawn points, at x 8 and -8 with z 5, which have
        // no collider.
        Add<SpawnManager>(new GameObject("Spawn Manager"), ("spiderPrefab", new[] { spider }),
            ("spawnPos", new[] { Place("Spawn Point", 8, 5).transform, Place("Spawn Point", -8, 5).transform }));

        // The gate has no collider; its presence in Host.Objects is what the status reports as
        // shut.
        gate = Place("Gate", 0, 12);
        Add<Door>(new GameObject("Door"), ("door", gate));
        Place("Ascension Point", 0, 16, 1, tag: "Ascension");
        new GameObject("Light").AddComponent<Light>().gameObject.AddComponent<LightFlicker>();
        AudioManager();

        // Bound before Load wakes the scene; Pause is bound in both maps, so it reaches OnPause
        // whichever map is current.
        input.Bind("Player", "Move", controller.Move);
        input.Bind("Player", "Fire", controller.Fire);
        input.Bind("Player", "Dash", controller.Dash);
        input.Bind("Player", "Interact", key.Interact);
        input.Bind("Player", "Pause", pauseMenu.OnPause);
        input.Bind("UI", "Pause", pauseMenu.OnPause);
    }

    static void AudioManager() => new GameObject("Audio Manager").AddComponent<AudioSource>().gameObject.AddComponent<AudioManager>();

    // An object at (x, 0, z), with a sphere collider when it has a radius.
    static GameObject Place(string name, float x, float z, float radius = 0, bool trigger = false, string tag = "Untagged")
    {
        var o = new GameObject(name) { tag = tag };
        o.transform.position = new Vector3(x, 0, z);
        // A radius of 0 leaves the object without a collider, as for the spawn points and the
        // gate.
        if (radius > 0) Add<SphereCollider>(o, ("radius", radius), ("isTrigger", trigger));
        return o;
    }

    static T Add<T>(GameObject o, params (string name, object value)[] fields) where T : Component, new()
    {
        var component = o.AddComponent<T>();
        foreach (var (name, value) in fields) Set(component, name, value);
        return component;
    }

    // The inspector's part: a serialized field, private or public, or a property's backing field.
    static void Set(object target, string name, object value)
    {
        // DeclaredOnly makes each lookup see one class at a time, so a private field declared in a
        // base class is found as the loop climbs; a name that no class declares throws once the
        // climb passes object.
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var type = target.GetType(); ; type = type.BaseType)
            if (type.GetField(name, all) is { } field)
            {
                field.SetValue(target, value);
                return;
            }
            else if (type.GetProperty(name, all) is { } property)
            {
                property.SetValue(target, value);
                return;
            }
    }
}
