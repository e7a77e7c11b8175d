/*
 * Builds every object of the game's one scene in code. Build makes GameObjects with Make, adds
 * components, and fills their private serialized fields through Set, which walks base classes by
 * reflection. Machine places the interactable machines on a 2 m ring around the player's start, 45
 * degrees apart, and gives them shared event and camera settings according to their base type.
 * Clips, sprites and the OscTrace material are created by name and recorded in Assets, where Host
 * looks them up. Build must create the player before any machine, because Machine hands camera
 * machines the stored player.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Audio;
using Game._Scripts.CameraShakeSystem;
using Game._Scripts.DeepSystem;
using Game._Scripts.HeatSystem;
using Game._Scripts.Interactables;
using Game._Scripts.Interactables.ElectricBox;
using Game._Scripts.Interactables.Navigation;
using Game._Scripts.Interactions;
using Game._Scripts.Player;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's one scene, built in code as the inspector would have wired it: serialized fields
/// are set by reflection. Art and sound are blank named placeholders.
/// </summary>
public static class GameScene
{
    public const string AdminPassword = "magma";
    /// <summary>
    /// ToList gives the electric box and the navigation new lists, so anything those components do
    /// to their lists leaves these arrays unchanged.
    /// </summary>
    public static readonly string[] KeypadCodes = { "2580", "1397", "4612" };
    /// <summary>
    /// Each navigation code is a permutation of N, E, S and W: one letter for each heading key and
    /// each of the four Slot images built below.
    /// </summary>
    public static readonly string[] NavigationCodes = { "NESW", "SWEN", "ENWS", "WNSE" };

    /// <summary>Clips, sprites and materials by name, for the host's `call` and `show`.</summary>
    public static readonly Dictionary<string, Object> Assets = new();

    /// <summary>
    /// Set in Build before any machine is made, and read by Machine for camera machines. A later
    /// Build replaces it with the new scene's player.
    /// </summary>
    private static PlayerController _player;

    public static void Build()
    {
        // Build runs again on each load of the scene, so the table is emptied before this build
        // records its own assets.
        Assets.Clear();
        var menu = Title(Make("Menu"), "DESCENT");
        var play = Make("PlayButton", menu).AddComponent<Button>();
        // Both panels start inactive, so Host refuses clicks on their Again buttons until one of
        // the panels is shown.
        var winPanel = Title(Make("WinPanel", active: false), "THE DEEPEST POINT IS REACHED");
        var losePanel = Title(Make("LosePanel", active: false), "THE VESSEL OVERHEATED");
        var terminal = Make("Terminal");

        Add<HeatService>(Make("HeatService"), ("_startTemperature", 20f), ("_increaseSpeed", 0.25f), ("_maxTemperature", 100f));
        Add<DeepService>(Make("DeepService"), ("_maxDepth", 1000f), ("_increaseSpeed", 5f));
        var hudObject = Make("Hud");
        var crosshair = Make("Crosshair", hudObject);
        // The crosshair object is Hud's _hud. Enabling or disabling the Hud therefore switches the
        // AimImage and DefaultImage made under it as well.
        Add<Hud>(hudObject, ("_hud", crosshair));
        Make("EventSystem").AddComponent<EventSystem>();

        var audio = Make("AudioManager");
        Add<AudioManager>(audio, ("_audioMixer", new AudioMixer { name = "Mixer" }),
            ("_musicSource", Sound(Make("Music", audio), null)), ("_sfxSource", Sound(Make("Sfx", audio), null)));
        // Made only so that it is recorded in Assets under Theme, where the host's call can pass
        // it by name.
        Clip("Theme");
        var settings = Make("Settings");
        Add<Settings>(settings, ("_slider", Make("SfxSlider", settings).AddComponent<Slider>()));

        var ambient = Make("EarthAmbient");
        Add<EarthAmbient>(ambient, ("_speed", 1f), ("_first", Make("Background1", ambient, new Vector3(0, -7, 0))),
            ("_second", Make("Background2", ambient)));
        var death = Make("Death");
        var overlay = Make("Overlay", death).AddComponent<Image>();
        // Red with alpha 0, so the overlay starts fully transparent; Host's show prints it as
        // alpha 0.
        overlay.color = new Color(1, 0, 0, 0);
        Add<Death>(death, ("_image", overlay), ("_extraValue", 50f));

        var playerObject = Make("Player");
        playerObject.AddComponent<CharacterController>();
        // At local height 1.6 under a player at the origin, the camera starts at the same height
        // as every machine, so aiming at one needs no tilt.
        var camera = Make("PlayerCamera", playerObject, new Vector3(0, 1.6f, 0));
        camera.AddComponent<CinemachineCamera>();
        var noise = camera.AddComponent<CinemachineBasicMultiChannelPerlin>();
        // This controller turns the camera by mouse motion, and Host.Look divides by its Pan and
        // Tilt gains.
        camera.AddComponent<CinemachineInputAxisController>();
        // Put on the camera object, so it shares the camera's position and turn rather than the
        // player root's.
        var interactions = Add<PlayerInteractions>(camera, ("_interactionDistance", 3f),
            ("_aimImage", Make("AimImage", crosshair).AddComponent<Image>()), ("_defaultImage", Make("DefaultImage", crosshair).AddComponent<Image>()));
        _player = Add<PlayerController>(playerObject, ("_currentSpeed", 3f), ("_playerInteractions", interactions));
        // CameraShaker holds the same noise component that was added to the player camera above.
        Add<CameraShaker>(Make("CameraShaker"), ("_shake", new List<CinemachineBasicMultiChannelPerlin> { noise }));

        Add<Boot>(Make("Boot"), ("_toDisable", menu), ("_playerController", _player), ("_playButton", play),
            ("_loosePanel", losePanel), ("_winPanel", winPanel), ("_terminal", terminal),
            ("_againButton1", Make("AgainButton1", winPanel).AddComponent<Button>()),
            ("_againButton2", Make("AgainButton2", losePanel).AddComponent<Button>()),
            ("_audioWin", Clip("Win")), ("_audioLose", Clip("Lose")));

        // The machines stand around the player's start, within reach, each at its own heading.
        var lever = Machine<Lever>("Lever", 22.5f);
        lever.gameObject.AddComponent<Animator>();
        // Sound adds a source with the LeverPull clip but, unlike Loop, does not start it. The
        // lever receives the GameObject, not the AudioSource.
        Set(lever, ("_leverParticles", Make("LeverParticles", lever)), ("_steamFromPipe", Make("Steam", lever)),
            ("_objectSoundLever", Sound(Make("LeverSound", lever), "LeverPull").gameObject), ("_pressureRelief", Make("PressureRelief", lever)),
            ("_arrowAnimtor", Make("LeverArrow", lever).AddComponent<Animator>()));

        var valve = Machine<CircleLever>("CircleLever", 67.5f);
        // Loop starts ValveSound at once, so it counts as playing whenever its object is active.
        Set(valve, ("_leverParticles", Make("ValveParticles", valve)), ("_circleLever", Make("Wheel", valve)), ("_rotationSpeed", 90f),
            ("_noisePipes", new List<GameObject> { Make("NoisePipe1", valve), Make("NoisePipe2", valve) }),
            ("_soundCircleLever", Loop(Make("ValveSound", valve), "ValveTurn")));

        var box = Machine<ElectricBox>("ElectricBox", 112.5f);
        // BoxCode, the _targetPassword label, sits under BoxPanel, which is also the box's
        // _toEnable object.
        var boxPanel = Make("BoxPanel", box);
        // Enumerable.Range(0, 10) gives Key0 to Key9 with the symbols 0 to 9.
        Set(box, ("_buttons", Enumerable.Range(0, 10).Select(i => Key("Key" + i, i.ToString(), box)).ToList()),
            ("_backspaceButton", Key("KeyBack", "", box)), ("_availablePasswords", KeypadCodes.ToList()),
            ("_enteredText", Make("BoxEntered", box).AddComponent<TMP_Text>()), ("_targetPassword", Make("BoxCode", boxPanel).AddComponent<TMP_Text>()),
            ("_toEnable", boxPanel), ("_toDisable", Make("BoxDoor", box)),
            ("_soundClicked", Sound(Make("BoxClick", box), "Click").gameObject), ("_soundError", Sound(Make("BoxError", box), "Error").gameObject),
            ("_soundSuccess", Sound(Make("BoxSuccess", box), "Success").gameObject), ("_soundElBox", Loop(Make("BoxHum", box), "Hum")),
            ("_sparks", Make("Sparks", box)));

        var navigation = Machine<Navigation>("Navigation", 157.5f);
        // Gives the navigation object its own AudioSource with no clip; the click, success and
        // error clips are passed separately.
        Sound(navigation.gameObject, null);
        // The panel starts inactive, so Show lists neither the Marker nor the four Slot images
        // until the panel is enabled.
        var naviPanel = Make("NaviPanel", navigation, active: false);
        // Each letter becomes a key's symbol. Each full heading name becomes a sprite recorded in
        // Assets and paired with its letter.
        var headings = new Dictionary<char, string> { ['N'] = "North", ['E'] = "East", ['S'] = "South", ['W'] = "West" };
        Set(navigation, ("_toEnable", naviPanel), ("_toDisable", Make("NaviIdle", navigation)), ("_soundBreak", Loop(Make("NaviBreak", navigation), "Alarm")),
            ("_buttons", headings.Keys.Select(c => Key("Navi" + c, c.ToString(), navigation)).ToList()), ("_passwords", NavigationCodes.ToList()),
            ("_boerImage", Make("Marker", naviPanel).AddComponent<Image>()),
            ("_images", Enumerable.Range(1, 4).Select(i => Make("Slot" + i, naviPanel, new Vector3(0.1f * i, 0, 0)).AddComponent<Image>()).ToList()),
            ("_sprites", headings.Select(h => Pair(h.Key, Sprite(h.Value))).ToList()),
            ("_soundClick", Clip("NaviClick")), ("_soundSuccess", Clip("NaviSuccess")), ("_soundErrorClick", Clip("NaviError")));

        var scope = Machine<Oscelograph>("Oscelograph", 202.5f);
        // One AudioSource serves all four buttons.
        var clicks = Sound(Make("OscClicks", scope), null);
        // Every call makes new ButtonDown and ButtonUp clips. The four buttons therefore hold
        // distinct clip objects, while Assets keeps only the last pair made.
        OscelographButton ScopeButton(string name) =>
            Set(Animated(Make(name, scope)).AddComponent<OscelographButton>(), ("_audioSource", clicks), ("_audioDown", Clip("ButtonDown")), ("_audioUp", Clip("ButtonUp")));
        // The material is recorded in Assets under OscTrace as it is set, and Host's show reads
        // its _TilingX and _TilingY from there.
        Set(scope, ("_toEnable", Make("OscPanel", scope, active: false)), ("_sound", Loop(Make("OscSound", scope), "Hiss")),
            ("_buttonUp", ScopeButton("OscUp")), ("_buttonDown", ScopeButton("OscDown")), ("_buttonLeft", ScopeButton("OscLeft")), ("_buttonRight", ScopeButton("OscRight")),
            ("_speedX", 3f), ("_speedY", 3f), ("_randomXMin", 1f), ("_randomXMax", 10f), ("_randomYMin", 1f), ("_randomYMax", 10f),
            ("_clampX", 0.25f), ("_clampY", 0.25f), ("_targetX", 5f), ("_targetY", 5f), ("_material", Assets["OscTrace"] = new Material { name = "OscTrace" }));

        var admin = Machine<AdminComputer>("AdminComputer", 247.5f);
        Set(admin, ("_password", AdminPassword), ("_toEnable", Make("AdminPanel", admin)), ("_toDisable", Make("AdminIdle", admin)),
            ("_inputField", Make("AdminInput", admin).AddComponent<TMP_InputField>()), ("_applyButton", Make("ApplyButton", admin).AddComponent<Button>()),
            ("_audioSource", Sound(admin.gameObject, null)), ("_deniedSound", Clip("Denied")), ("_applySound", Clip("Accepted")),
            ("_buttonSound", Clip("KeyClick")), ("_stopEngineSound", Clip("EngineStop")));

        var radio = Machine<Radio>("Radio", 292.5f);
        var music = Sound(radio.gameObject, "RadioMusic");
        // Set to loop but not started here, unlike the sources made by Loop.
        music.loop = true;
        Set(radio, ("_audioSource", music));
        // Placed like the others and given only what Machine sets according to its type.
        Machine<TestInteractable>("TestInteractable", 337.5f);

        // Each status label is a child of the terminal and starts with its fault text.
        TMP_Text Status(string name, string text)
        {
            var label = Make(name, terminal).AddComponent<TMP_Text>();
            label.text = text;
            return label;
        }
        // The explicit type arguments make every pair SerializedPair<EventableObject, TMP_Text>,
        // whatever the machine's class, since generic classes do not convert between type
        // arguments.
        Add<MainTerminal>(terminal, ("_slider", Make("DepthSlider", terminal).AddComponent<Slider>()), ("_text", Make("DepthText", terminal).AddComponent<TMP_Text>()),
            ("_navi", Pair<EventableObject, TMP_Text>(navigation, Status("NaviStatus", "NAVIGATION LOST"))),
            ("_echo", Pair<EventableObject, TMP_Text>(scope, Status("EchoStatus", "ECHO SIGNAL LOST"))),
            ("_ochl", Pair<EventableObject, TMP_Text>(valve, Status("OchlStatus", "COOLANT VALVE STUCK"))),
            ("_ples", Pair<EventableObject, TMP_Text>(lever, Status("PlesStatus", "STEAM PRESSURE HIGH"))),
            ("_power", Pair<EventableObject, TMP_Text>(box, Status("PowerStatus", "POWER FAILURE"))));
    }

    /// <summary>An interactable machine 2 m from the player's start at the heading's angle, at eye height.</summary>
    private static T Machine<T>(string name, float heading) where T : Component, new()
    {
        // Degrees to radians, with the heading measured from +z toward +x, as Host.Look measures
        // yaw. For 22.5 degrees, x = 2 sin ≈ 0.765 and z = 2 cos ≈ 1.848.
        var angle = heading * System.MathF.PI / 180;
        // No parent is given, so the position is in world space, with y at the player camera's
        // height.
        var machine = Make(name, null, new Vector3(2 * System.MathF.Sin(angle), 1.6f, 2 * System.MathF.Cos(angle)));
        machine.layer = LayerMask.NameToLayer("Interactable");
        var component = machine.AddComponent<T>();
        // Runtime type tests. Every machine derived from EventableObject gets the same check time,
        // multiplier and cooling, plus a chance curve rising from 0.1 at 0 to 0.5 at 1.
        if (component is EventableObject)
            Set(component, ("_timeToCheck", 5f), ("_multiplier", 2f), ("_decreaseTemperature", 10f),
                ("_chances", new AnimationCurve(new Keyframe(0, 0.1f), new Keyframe(1, 0.5f))));
        // Reads _player, so Build must have made the player first. The close-up camera is an
        // inactive child.
        if (component is CameraInteractable)
            Set(component, ("_camera", Make(name + "Camera", machine, active: false).AddComponent<CinemachineCamera>()), ("_playerController", _player));
        return component;
    }

    private static GameObject Make(string name, Object parent = null, Vector3 position = default, bool active = true)
    {
        var gameObject = new GameObject(name);
        // A GameObject parent gives its own transform, a Component gives its object's transform,
        // and anything else leaves the object at the root.
        gameObject.transform.parent = (parent as GameObject)?.transform ?? (parent as Component)?.transform;
        // Set after parenting, so the position is relative to the parent; the default puts the
        // object at the parent's origin.
        gameObject.transform.localPosition = position;
        gameObject.SetActive(active);
        return gameObject;
    }

    private static GameObject Title(GameObject gameObject, string text)
    {
        gameObject.AddComponent<TMP_Text>().text = text;
        return gameObject;
    }

    /// <summary>
    /// Also builds the navigation keys, each an animated object carrying an ElectricBoxButton.
    /// </summary>
    private static ElectricBoxButton Key(string name, string symbol, Component machine) =>
        Set(Animated(Make(name, machine)).AddComponent<ElectricBoxButton>(), ("_symbol", symbol));

    private static GameObject Animated(GameObject gameObject)
    {
        gameObject.AddComponent<Animator>();
        return gameObject;
    }

    private static AudioSource Sound(GameObject gameObject, string clip)
    {
        var source = gameObject.AddComponent<AudioSource>();
        // A null name leaves the source without a clip and records nothing in Assets.
        source.clip = clip == null ? null : Clip(clip);
        return source;
    }

    /// <summary>A sound heard while its object is active.</summary>
    private static GameObject Loop(GameObject gameObject, string clip)
    {
        var source = Sound(gameObject, clip);
        source.loop = true;
        // Started at build time, so Host's show reports it as playing whenever its object is
        // active.
        source.Play();
        return gameObject;
    }

    /// <summary>
    /// Assigning through the indexer replaces any asset of the same name, so Assets returns the
    /// latest clip made under a name; Sprite works the same way.
    /// </summary>
    private static AudioClip Clip(string name) => (AudioClip)(Assets[name] = new AudioClip { name = name });

    private static Sprite Sprite(string name) => (Sprite)(Assets[name] = new Sprite { name = name });

    /// <summary>
    /// Key and Value go through Set, as fields or, failing that, as public properties.
    /// </summary>
    private static SerializedPair<TK, TV> Pair<TK, TV>(TK key, TV value) => Set(new SerializedPair<TK, TV>(), ("Key", key), ("Value", value));

    private static T Add<T>(GameObject gameObject, params (string, object)[] fields) where T : Component, new() =>
        Set(gameObject.AddComponent<T>(), fields);

    /// <summary>Sets serialized fields, private ones of base classes and [field: SerializeField] properties included.</summary>
    private static T Set<T>(T target, params (string Name, object Value)[] fields)
    {
        foreach (var (name, value) in fields)
        {
            var type = target.GetType();
            FieldInfo field = null;
            // With DeclaredOnly, GetField looks at one class at a time, which is what finds
            // private fields declared in base classes. The loop climbs BaseType until it finds a
            // match or runs past object.
            for (; field == null && type != null; type = type.BaseType)
                field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (field != null)
                field.SetValue(target, value);
            else
                target.GetType().GetProperty(name).SetValue(target, value);
        }
        return target;
    }
}
