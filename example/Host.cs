/*
 * Drives the game from text actions, supplying the frames and input that Unity would. Load
 * releases held keys, registers GameScene.Build as scene 0 and runs the frames the load needs. Run
 * splits each line, dispatches on its first word and turns any exception into a printed message.
 * Input actions change the stub Input state or invoke UI events on a named object, then advance
 * PlayerLoop one frame. Call reaches component members by reflection, with Convert passing assets
 * by their name in GameScene.Assets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for the game: loads the scene, runs frames at a fixed 1/60 s and carries out
/// the player's actions. Every action but wait, call, seed and show takes one frame.
/// </summary>
public static class Host
{
    public static void Load()
    {
        // Input's key state outlives a load, so every key is released first.
        foreach (var key in Enum.GetValues<KeyCode>())
            Input.SetKey(key, false);
        SceneManager.BuildSettings.Clear();
        SceneManager.BuildSettings.Add(GameScene.Build);
        // LoadScene only marks the scene as pending and the build happens at the end of the frame,
        // so the two frames waited build the scene and then run one frame of it.
        SceneManager.LoadScene(0);
        Wait(2 / 60f);
    }

    /// <summary>Carries out one input line and returns what it prints.</summary>
    public static string Run(string line)
    {
        // Repeated spaces are dropped. An empty line therefore has no words, words[0] throws, and
        // the catch reports it; missing arguments fail the same way.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "wait": Wait(Number(words[1])); return "";
                case "press": Key(words[1], true); return "";
                case "release": Key(words[1], false); return "";
                case "mouse": Mouse(Number(words[1]), Number(words[2])); return "";
                case "look": Look(words[1]); return "";
                case "click": return Click(words[1]);
                case "down": return Down(words[1]);
                case "up": return Up(words[1]);
                // The text is the remaining words joined by single spaces, so runs of spaces
                // inside it collapse to one.
                case "type": return Type(words[1], string.Join(' ', words.Skip(2)));
                case "submit": return Submit(words[1]);
                case "call": return Call(words[1], words[2], words.Skip(3).ToArray());
                case "seed": UnityEngine.Random.InitState(int.Parse(words[1])); return "";
                case "show": return Show();
            }
            return "unknown action: " + words[0];
        }
        catch (Exception e)
        {
            // Reflection wraps what an invoked method throws in a TargetInvocationException, so
            // the inner exception carries the real message.
            return "cannot do that: " + (e.InnerException ?? e).Message;
        }
    }

    public static void Wait(float seconds)
    {
        // Frames are seconds times 60, rounded half to even. Wait 0.5 gives 30 frames, wait 0.025
        // gives 2, and 1/120 s or less gives none.
        for (var frames = (int)MathF.Round(seconds * 60); frames > 0; frames--)
            PlayerLoop.RunFrame();
    }

    public static void Key(string key, bool down)
    {
        // Key names match case-insensitively, so press w holds KeyCode.W until a release.
        Input.SetKey(Enum.Parse<KeyCode>(key, true), down);
        PlayerLoop.RunFrame();
    }

    public static void Mouse(float dx, float dy)
    {
        Input.mouseDelta = new Vector2(dx, dy);
        PlayerLoop.RunFrame();
    }

    /// <summary>Moves the mouse by what turns the view straight at the object, as a player aims.</summary>
    public static void Look(string name)
    {
        var camera = Find("PlayerCamera").transform;
        var axes = camera.GetComponent<CinemachineInputAxisController>().Controllers;
        var to = Find(name).transform.position - camera.position;
        // Yaw is measured from +z toward +x, like GameScene.Machine's headings, so looking at a
        // machine turns the view to its heading.
        var yaw = MathF.Atan2(to.x, to.z) * 180 / MathF.PI;
        // Negated because a positive x rotation tips the view down; an object at eye height gives
        // 0.
        var pitch = -MathF.Atan2(to.y, MathF.Sqrt(to.x * to.x + to.z * to.z)) * 180 / MathF.PI;
        var euler = camera.rotation.eulerAngles;
        // Wraps the difference into -180 to 180 so the view turns the short way round. A yaw of
        // 22.5 from a current 350 gives (-327.5 + 540) % 360 - 180 = 32.5.
        var turn = ((yaw - euler.y) % 360 + 540) % 360 - 180;
        var tilt = pitch - (euler.x > 180 ? euler.x - 360 : euler.x);
        // Dividing by each gain makes the controller's motion-times-gain produce exactly this turn
        // and tilt in the one frame Mouse runs.
        Mouse(turn / axes.First(c => c.Name.Contains("Pan")).Input.Gain, tilt / axes.First(c => c.Name.Contains("Tilt")).Input.Gain);
    }

    /// <summary>A click selects what it clicks, as the event system does.</summary>
    public static string Click(string name) => Pointer(name, o =>
    {
        EventSystem.current.SetSelectedGameObject(o);
        // The stub Button is not a pointer click handler, so its onClick is invoked here directly.
        if (o.TryGetComponent(out Button button))
            button.onClick.Invoke();
        o.GetComponent<IPointerClickHandler>()?.OnPointerClick(new PointerEventData(EventSystem.current));
    });

    /// <summary>
    /// Only the first component with the handler is called. An object with none still costs a
    /// frame.
    /// </summary>
    public static string Down(string name) => Pointer(name, o => o.GetComponent<IPointerDownHandler>()?.OnPointerDown(new PointerEventData(EventSystem.current)));

    public static string Up(string name) => Pointer(name, o => o.GetComponent<IPointerUpHandler>()?.OnPointerUp(new PointerEventData(EventSystem.current)));

    /// <summary>Selects the field and types the text into it a character a frame.</summary>
    public static string Type(string name, string text) => Pointer(name, o =>
    {
        var field = o.GetComponent<TMP_InputField>();
        // Selecting the field is what makes its isFocused true.
        field.ActivateInputField();
        foreach (var character in text)
        {
            // Each character raises onValueChanged before its own frame, so typing abc takes three
            // frames here plus one more in Pointer.
            field.text += character;
            PlayerLoop.RunFrame();
        }
    });

    /// <summary>Enter ends the field's editing and submits its text.</summary>
    public static string Submit(string name) => Pointer(name, o =>
    {
        var field = o.GetComponent<TMP_InputField>();
        // Clearing the selection first means the field is no longer focused when its submit
        // listeners run.
        EventSystem.current.SetSelectedGameObject(null);
        field.onSubmit.Invoke(field.text);
    });

    private static string Pointer(string name, Action<GameObject> act)
    {
        var gameObject = Find(name);
        // If the object or any parent is inactive, nothing is done and no frame runs.
        if (!gameObject.activeInHierarchy)
            return name + " is not shown";
        act(gameObject);
        PlayerLoop.RunFrame();
        return "";
    }

    /// <summary>
    /// As the inspector and the UI's events do: calls a public method, or reads or sets a public
    /// property or field, of a component of the object, its Transform last.
    /// </summary>
    public static string Call(string name, string member, params string[] args)
    {
        var gameObject = Find(name);
        // OrderBy is stable, so components keep their order except that the Transform, keyed true,
        // goes last.
        foreach (var component in gameObject.GetComponents<Component>().OrderBy(c => c is Transform))
        {
            var type = component.GetType();
            // Picks the first public method of that name that takes at least its required
            // parameters and no more than all of them; missing trailing arguments then take their
            // defaults.
            var method = type.GetMethods().FirstOrDefault(m => m.Name == member
                && args.Length <= m.GetParameters().Length && args.Length >= m.GetParameters().Count(p => !p.IsOptional));
            if (method != null)
            {
                var parameters = method.GetParameters();
                var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
                var result = method.Invoke(component, values);
                return method.ReturnType == typeof(void) ? "done" : Format(result);
            }
            var property = type.GetProperty(member);
            var field = type.GetField(member);
            var valueType = property?.PropertyType ?? field?.FieldType;
            if (valueType == null)
                continue;
            // A setter receives the first argument and the value is then read back. For example,
            // call SfxSlider value 0.5 prints the slider's value after clamping.
            if (args.Length > 0)
            {
                property?.SetValue(component, Convert(args[0], valueType));
                field?.SetValue(component, Convert(args[0], valueType));
            }
            return Format(property != null ? property.GetValue(component) : field.GetValue(component));
        }
        return $"{name} has no {member}";
    }

    private static object Convert(string arg, Type type)
    {
        // Clips, sprites and materials are looked up by name in GameScene.Assets; an unknown name
        // throws, and Run reports it.
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            return GameScene.Assets[arg];
        if (type.IsEnum)
            return Enum.Parse(type, arg, true);
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Floats print with at most three decimals: 0.333 for a third, 2 for 2.0.
    /// </summary>
    private static string Format(object value) => value switch
    {
        null => "null",
        float number => number.ToString("0.###", CultureInfo.InvariantCulture),
        _ => System.Convert.ToString(value, CultureInfo.InvariantCulture),
    };

    /// <summary>What the screen shows: the cursor, then every shown object with something to see or hear.</summary>
    public static string Show()
    {
        var screen = new StringBuilder($"cursor: {Cursor.lockState}, {(Cursor.visible ? "visible" : "hidden")}\n");
        foreach (var gameObject in PlayerLoop.Objects.Where(o => o.activeInHierarchy))
        {
            var seen = new List<string>();
            foreach (var component in gameObject.GetComponents<Component>())
            {
                switch (component)
                {
                    case TMP_Text text: seen.Add($"\"{text.text}\""); break;
                    case Button: seen.Add("button"); break;
                    case Slider slider: seen.Add("slider " + Format(slider.value)); break;
                    case Image image: seen.Add("alpha " + Format(image.color.a) + (image.sprite == null ? "" : ", sprite " + image.sprite.name)); break;
                    case TMP_InputField field: seen.Add($"field \"{field.text}\"" + (field.isFocused ? ", active" : "")); break;
                    case AudioSource source when source.isPlaying: seen.Add("playing " + source.clip); break;
                    // A source that is not playing shows the last clip the source recorded as
                    // played.
                    case AudioSource { played.Count: > 0 } source: seen.Add("played " + source.played[^1]); break;
                    case Animator animator when animator.state != null: seen.Add("animation " + animator.state); break;
                }
            }
            // && binds before ||. An object is listed if it shows something, or if it is a
            // childless object with a single component, so such bare objects appear by name while
            // active.
            if (seen.Count > 0 || gameObject.GetComponents<Component>().Length == 1 && gameObject.transform.childCount == 0)
                screen.Append(gameObject.name).Append(seen.Count > 0 ? ": " : "").AppendJoin(", ", seen).Append('\n');
        }
        var trace = (Material)GameScene.Assets["OscTrace"];
        screen.Append(FormattableString.Invariant($"OscTrace: _TilingX {trace.GetFloat("_TilingX"):0.##}, _TilingY {trace.GetFloat("_TilingY"):0.##}"));
        return screen.ToString();
    }

    /// <summary>
    /// If names repeat, the first in PlayerLoop's order wins. A missing name throws
    /// ArgumentException, which Run reports.
    /// </summary>
    public static GameObject Find(string name) =>
        PlayerLoop.Objects.FirstOrDefault(o => o.name == name) ?? throw new ArgumentException("no object named " + name);

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
