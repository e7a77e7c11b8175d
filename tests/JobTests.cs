/*
 * Drives the game through the Play helpers and the Host calls, one test per job, and checks it
 * only through what the running scene exposes: shown objects, positions, clip names, logged text,
 * cursor state and the depth, temperature and camera gain readings. Each test begins with
 * Host.Load or Start, and some call Start again to check a second case. Open and Walk are the
 * shared probes. Open lists the faults that are up. Walk turns a held W key into a measured
 * displacement, so a zero vector means the player cannot move.
 */
using System;
using System.Linq;
using Audio;
using Game._Scripts.DeepSystem;
using Game._Scripts.HeatSystem;
using Game._Scripts.Interactables;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>One test for each job of JOBS.md, in its order.</summary>
public class JobTests
{
    /// <summary>
    /// Only these names are probed by Open, so a fault on anything else, the Radio included, never
    /// shows up in it.
    /// </summary>
    private static readonly string[] Machines = { "Lever", "CircleLever", "ElectricBox", "Navigation", "Oscelograph", "AdminComputer", "TestInteractable" };

    /// <summary>
    /// Keeps the order of Machines, so a single open fault compares exactly against a one-element
    /// array such as ["Lever"].
    /// </summary>
    private static string[] Open() => Machines.Where(Broken).ToArray();
    private static float Depth => DeepService.Instance.Depth;

    /// <summary>
    /// Measures displacement from the Player's position before and after W is held, so sideways
    /// drift and looking direction both show up in the returned vector.
    /// </summary>
    private static Vector3 Walk(float seconds)
    {
        var start = Position("Player");
        Host.Key("W", true);
        Host.Wait(seconds);
        Host.Key("W", false);
        return Position("Player") - start;
    }

    [Fact]
    public void StartMenuHoldsEverySystemUntilPlay()
    {
        Host.Load();
        Host.Wait(1);
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        Assert.False(Shown("Terminal") || Shown("Crosshair"));
        // Before Play, the readings are depth 0, temperature 20 and camera gain 0, and one second
        // of W moves the player by nothing.
        Assert.Equal((0f, 20f, 0f), (Depth, Temperature, Gain));
        Assert.Equal(Vector3.zero, Walk(1));

        Host.Click("PlayButton");
        Host.Wait(1);
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
        Assert.False(Shown("Menu"));
        Assert.True(Shown("Terminal") && Shown("Crosshair"));
        Assert.True(Depth > 0 && Temperature > 20 && Gain > 0);
        Assert.NotEqual(Vector3.zero, Walk(1));
    }

    [Fact]
    public void DescentWinsAtTheMaximumDepth()
    {
        Start(1);
        Host.Call("HeatService", "Disable");
        Host.Wait(10);
        // Ten seconds of descent with heat off must land between 50 and 50.2, about 5 m for each
        // second.
        Assert.InRange(Depth, 50, 50.2f);

        Until(() => Shown("WinPanel"), 200);
        Host.Wait(1);
        Assert.Equal(1000, Depth);
        // The win plays exactly one clip on the Sfx source, so a second "Win" or any other sound
        // there fails the test.
        Assert.Equal(["Win"], Get<AudioSource>("Sfx").played.Select(c => c.name));
        Assert.False(Shown("Terminal"));
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        Assert.Equal(Vector3.zero, Walk(1));
        Assert.False(HeatService.Instance.Enabled || Shown("Crosshair"));
        Assert.Equal(0, Gain);

        Host.Click("AgainButton1");
        Assert.True(Shown("Menu"));
    }

    [Fact]
    public void OpenFaultsMultiplyTheHeatUntilTheVesselIsLost()
    {
        Start(1);
        var heat = HeatService.Instance;
        new GameObject("SecondHeatService").AddComponent<HeatService>();
        Host.Wait(1 / 60f);
        // A second HeatService added after the first must leave the existing Instance in place.
        Assert.Same(heat, HeatService.Instance);
        Until(() => Open().Length >= 2);
        var (open, before) = (Open().Length, Temperature);
        Host.Wait(1 / 60f);
        // Heat per frame is 0.25 × 2^open / 60; with two open faults that is 0.25 × 4 / 60 ≈
        // 0.0167, checked to four decimals.
        Assert.Equal(0.25f * MathF.Pow(2, open) / 60, Temperature - before, 4);

        // The assignment inside the condition is always at least 0, so it only records the open
        // count on every check until the temperature passes 99.5.
        Until(() => (open = Open().Length) >= 0 && Temperature > 99.5f);
        Until(() => Shown("LosePanel"));
        Assert.Empty(Open());
        // At the loss every fault has been cleared, and each one takes 10 degrees off, so two open
        // faults put the temperature between 80 and 81.
        Assert.InRange(Temperature, 100 - 10 * open, 101 - 10 * open);
        Assert.Equal("Lose", Played("Sfx"));
        Assert.False(Shown("Terminal") || HeatService.Instance.Enabled);
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        Assert.Equal(Vector3.zero, Walk(1));
    }

    [Fact]
    public void AgainRebuildsAFreshScene()
    {
        Start(1);
        Until(() => Shown("LosePanel"));
        Host.Click("AgainButton2");
        Host.Wait(1);
        Assert.True(Shown("Menu"));
        Assert.False(Shown("LosePanel"));
        Assert.Equal((0f, 20f), (Depth, Temperature));
        Assert.Empty(Open());
        var y = Position("Background1").y;
        Host.Wait(1);
        // Background1 rises one unit per second after a rebuild, compared to three decimals.
        Assert.Equal(y + 1, Position("Background1").y, 3);
    }

    [Fact]
    public void BreakdownsRollEveryCheckAndAFixDelaysTheNextRoll()
    {
        Start(23);
        var play = Time.time;
        Until(() => Broken("Lever"));
        Assert.Equal(["Lever"], Open());
        var rolled = (Time.time - play) % 5;
        // Breakdowns fall on 5-second checks counted from Play; the 0.05 s margin is three frames
        // at 1/60 s either way.
        Assert.True(rolled < 0.05f || rolled > 4.95f);
        var before = Temperature;
        Host.Wait(1);
        // With one open fault the heat rate is 0.25 × 2 = 0.5 per second.
        Assert.Equal(0.5f, Temperature - before, 2);

        Host.Wait(1.5f);
        Host.Look("Lever");
        before = Temperature;
        Host.Key("E", true);
        var fixedAt = Time.time;
        // The fix removes 10 degrees, and one frame of base heat with no faults, 0.25 × 2^0 / 60,
        // is added back in the same step.
        Assert.Equal(-10 + 0.25f / 60, Temperature - before, 4);
        Host.Key("E", false);
        Until(() => Broken("Lever"));
        rolled = (Time.time - fixedAt) % 5;
        // The next breakdown comes no sooner than 5 s after the fix and lands on a 5-second step
        // from it, so fixing restarts the roll timer.
        Assert.True(Time.time - fixedAt > 4.95f && (rolled < 0.05f || rolled > 4.95f));
    }

    [Fact]
    public void TheViewPicksTheInteractableAndHandsItTheKey()
    {
        Start(1);
        Host.Call("HeatService", "Disable");
        Host.Look("Radio");
        Assert.True(Shown("AimImage") && !Shown("DefaultImage"));
        Host.Look("Lever");
        Assert.True(Shown("DefaultImage") && !Shown("AimImage"));

        Host.Look("TestInteractable");
        Assert.Contains("Starting interact", Logged(() => Host.Key("E", true)));
        // Turning the view 22.5 degrees away while E is held ends the interaction, and releasing E
        // afterwards must not end it again.
        Assert.Contains("Stopping interact", Logged(() => Host.Mouse(22.5f, 0)));
        Assert.DoesNotContain("Stopping interact", Logged(() => Host.Key("E", false)));

        // E is pressed before aiming at TestInteractable, so no interaction starts and releasing
        // it logs no stop.
        Host.Key("E", true);
        Host.Look("TestInteractable");
        Assert.DoesNotContain("Stopping interact", Logged(() => Host.Key("E", false)));
        // Pressing E while aimed starts it again, and looking away to the Radio ends it.
        Host.Key("E", true);
        Assert.Contains("Stopping interact", Logged(() => Host.Look("Radio")));
    }

    [Fact]
    public void LeverReleasesTheSteam()
    {
        Start(14);
        Until(() => Broken("Lever"));
        Assert.True(Shown("Steam"));
        Assert.Equal("ArrowUp", Get<Animator>("LeverArrow").state);

        Use("Lever");
        Assert.False(Broken("Lever") || Shown("Steam"));
        Assert.Equal("LeverAnimation", Get<Animator>("Lever").state);
        Assert.Equal("ArrowDown", Get<Animator>("LeverArrow").state);
        Assert.Equal("LeverPull", Played("LeverSound"));

        Use("Lever");
        // A second use of a lever that is already fixed plays no new sound, so the list keeps its
        // single clip.
        Assert.Single(Get<AudioSource>("LeverSound").played);
    }

    [Fact]
    public void ValveTakesAFullTurnOverSeveralHolds()
    {
        Start(11);
        Until(() => Broken("CircleLever"));
        Assert.True(Shown("ValveParticles") && Shown("NoisePipe1") && Shown("NoisePipe2"));
        Host.Look("CircleLever");
        Host.Key("E", true);
        Host.Wait(2);
        Assert.True(Shown("ValveSound"));
        // Two seconds of holding turn the wheel to between 178 and 179 degrees, roughly 90 degrees
        // per second, which is not yet enough to clear the fault.
        Assert.InRange(Host.Find("Wheel").transform.rotation.eulerAngles.y, 178, 179);
        Host.Key("E", false);
        Assert.False(Shown("ValveSound"));
        Assert.True(Broken("CircleLever"));

        Host.Key("E", true);
        // Up to 2.1 more seconds of holding finish the full turn, so progress is kept across
        // releases.
        Until(() => !Broken("CircleLever"), 2.1f);
        Host.Key("E", false);
        Assert.False(Shown("ValveParticles") || Shown("NoisePipe1") || Shown("ValveSound"));
    }

    [Fact]
    public void CloseUpHoldsThePlayerUntilEscape()
    {
        Start(9);
        Until(() => Broken("ElectricBox"));
        Use("ElectricBox");
        Assert.True(Shown("ElectricBoxCamera"));
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        Assert.False(Shown("Crosshair"));
        Assert.Equal(Vector3.zero, Walk(1));

        Host.Key("Escape", true);
        Host.Key("Escape", false);
        Assert.False(Shown("ElectricBoxCamera"));
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
        Assert.True(Shown("Crosshair"));
    }

    [Fact]
    public void ElectricBoxTakesItsCodeOnTheKeypad()
    {
        Start(9);
        Until(() => Broken("ElectricBox"));
        var code = Get<TMP_Text>("BoxCode").text;
        Assert.Contains(code, GameScene.KeypadCodes);
        var entered = Get<TMP_Text>("BoxEntered");
        Use("ElectricBox");

        Host.Click("Key" + code[0]);
        Host.Click("Key" + code[1]);
        Assert.Equal(code[..2], entered.text);
        Host.Click("KeyBack");
        Assert.Equal(code[..1], entered.text);
        // Starting from the first digit, this adds the second and third and a wrong fourth: for
        // "4719" it enters "4710", since (9 + 1) % 10 is 0.
        foreach (var symbol in code[1..3] + (code[3] - '0' + 1) % 10)
            Host.Click("Key" + symbol);
        // A wrong four-digit entry clears the display and plays "Error". A back press on the empty
        // display leaves it empty.
        Assert.Equal("", entered.text);
        Assert.Equal("Error", Played("BoxError"));
        Host.Click("KeyBack");
        Assert.Equal("", entered.text);

        foreach (var symbol in code)
            Host.Click("Key" + symbol);
        Assert.False(Broken("ElectricBox") || Shown("ElectricBoxCamera"));
        Assert.Equal("Success", Played("BoxSuccess"));
    }

    [Fact]
    public void NavigationTakesItsCodeSymbolBySymbol()
    {
        Start(7);
        Until(() => Broken("Navigation"));
        // The code is read from the first letter of each slot's sprite name, slots 1 to 4 in
        // order.
        var code = new string(Enumerable.Range(1, 4).Select(i => Get<Image>("Slot" + i).sprite.name[0]).ToArray());
        Assert.Contains(code, GameScene.NavigationCodes);
        Use("Navigation");
        var marker = Position("Marker");

        // The first of N, E, S, W that differs from the code's first symbol is a wrong press and
        // must leave the marker where it was.
        Host.Click("Navi" + "NESW".First(s => s != code[0]));
        Assert.Equal(marker, Position("Marker"));
        Host.Click("Navi" + code[0]);
        // A right press moves the marker onto that slot and hides the slot.
        Assert.Equal(Position("Slot1"), Position("Marker"));
        Assert.False(Shown("Slot1"));

        foreach (var symbol in code[1..])
            Host.Click("Navi" + symbol);
        Assert.False(Broken("Navigation") || Shown("NavigationCamera"));
        Assert.Equal("NaviSuccess", Played("Navigation"));
    }

    [Fact]
    public void OscilloscopeIsTunedToItsTarget()
    {
        Start(4);
        Until(() => Broken("Oscelograph"));
        Use("Oscelograph");
        var trace = (Material)GameScene.Assets["OscTrace"];
        float X() => trace.GetFloat("_TilingX");
        float Y() => trace.GetFloat("_TilingY");
        Assert.InRange(X(), 1, 10);
        Assert.InRange(Y(), 1, 10);

        var vertical = Y() > 5 ? "OscUp" : "OscDown";
        Host.Down(vertical);
        // The vertical trace is tuned to within 0.2 of 5 before the horizontal one is touched. Its
        // button is let go before the other is held.
        Until(() => MathF.Abs(Y() - 5) < 0.2f, 20);
        Host.Up(vertical);
        Host.Down(X() > 5 ? "OscRight" : "OscLeft");
        Until(() => !Broken("Oscelograph"), 20);
        // Once fixed, neither horizontal button may still report itself clicked.
        Assert.DoesNotContain(new[] { "OscLeft", "OscRight" }, b => Get<OscelographButton>(b).IsClicked);
        Assert.False(Shown("OscelographCamera"));
    }

    [Fact]
    public void AdminComputerRestartsTheEngineOnItsPassword()
    {
        Start(12);
        Until(() => Broken("AdminComputer"));
        var (depth, y) = (Depth, Position("Background1").y);
        Host.Wait(3);
        // While the engine is stopped, both depth and the background stay frozen for three
        // seconds.
        Assert.Equal((depth, y), (Depth, Position("Background1").y));
        var sounds = Get<AudioSource>("AdminComputer").played;
        Assert.Contains(sounds, c => c.name == "EngineStop");
        Use("AdminComputer");

        Host.Type("AdminInput", "lava");
        // Each typed character plays one KeyClick, four for "lava".
        Assert.Equal(4, sounds.Count(c => c.name == "KeyClick"));
        Host.Submit("AdminInput");
        var field = Get<TMP_InputField>("AdminInput");
        Assert.Equal("", field.text);
        Assert.Equal("Denied", Played("AdminComputer"));
        // A denied password clears the field but keeps its focus and leaves the fault open.
        Assert.True(field.isFocused && Broken("AdminComputer"));

        Host.Type("AdminInput", GameScene.AdminPassword);
        Host.Click("ApplyButton");
        // The accepted password, sent by ApplyButton rather than Submit, closes the camera, drops
        // focus and clears the fault.
        Assert.False(Broken("AdminComputer") || Shown("AdminComputerCamera") || field.isFocused);
        Assert.Equal("Accepted", Played("AdminComputer"));
        Host.Wait(1);
        Assert.True(Depth > depth && Gain > 0 && Position("Background1").y > y);
    }

    [Fact]
    public void RadioPlaysUntilPressedAgain()
    {
        Start(1);
        Use("Radio");
        Assert.True(Get<AudioSource>("Radio").isPlaying);
        Use("Radio");
        Assert.False(Get<AudioSource>("Radio").isPlaying);
    }

    [Fact]
    public void TestInteractableLogsAndFinishesOnRelease()
    {
        Start(27);
        Until(() => Broken("TestInteractable"));
        Host.Look("TestInteractable");
        Assert.Contains("Starting interact", Logged(() => Host.Key("E", true)));
        var released = Logged(() => Host.Key("E", false));
        Assert.Contains("Stopping interact", released);
        Assert.Contains("OnEventFinished", released);
        Assert.False(Broken("TestInteractable"));
    }

    [Fact]
    public void TerminalShowsDepthAndTheOpenFaults()
    {
        Start(14);
        Until(() => Broken("Lever"));
        Host.Wait(2.5f);
        Assert.Equal($"{(int)Depth} m", Get<TMP_Text>("DepthText").text);
        Assert.Equal(DeepService.Instance.Progress, Get<Slider>("DepthSlider").value);
        var labels = new[] { ("Navigation", "NaviStatus"), ("Oscelograph", "EchoStatus"), ("CircleLever", "OchlStatus"), ("Lever", "PlesStatus"), ("ElectricBox", "PowerStatus") };
        Assert.All(labels, l => Assert.Equal(Broken(l.Item1), Shown(l.Item2)));
        Assert.True(Shown("PlesStatus"));
        Use("Lever");
        Assert.False(Shown("PlesStatus"));
    }

    [Fact]
    public void OverlayFadesInAboveTheExtraValue()
    {
        Start(1);
        var overlay = Get<Image>("Overlay");
        Assert.Equal(0, overlay.color.a);
        Until(() => Temperature > 75);
        // Overlay alpha is (T − 50) / 50: just past 75 degrees that is about 0.5.
        Assert.Equal((Temperature - 50) / 50, overlay.color.a, 4);
    }

    [Fact]
    public void ShakeFollowsDepthAndBurstsAtTheEngineStop()
    {
        Start(1);
        Host.Wait(2);
        var noise = Get<CinemachineBasicMultiChannelPerlin>("PlayerCamera");
        // Amplitude follows 0.2 + 2 × progress and frequency 1 + 30 × progress.
        Assert.Equal(0.2f + DeepService.Instance.Progress * 2, noise.AmplitudeGain, 4);
        Assert.Equal(1 + DeepService.Instance.Progress * 30, noise.FrequencyGain, 4);

        Start(12);
        Until(() => Broken("AdminComputer"));
        // At the engine stop the gain bursts to about 20 and falls about 10 a second, reaching 0
        // after about two seconds and staying there.
        Assert.InRange(Gain, 19.5f, 20);
        Host.Wait(1);
        Assert.InRange(Gain, 9.5f, 10.5f);
        Host.Wait(1.1f);
        Assert.Equal(0, Gain);
        Host.Wait(1);
        Assert.Equal(0, Gain);

        Start(12);
        Until(() => Broken("AdminComputer"));
        Use("AdminComputer");
        Host.Type("AdminInput", GameScene.AdminPassword);
        Host.Submit("AdminInput");
        Host.Wait(2);
        // After the password restarts the engine, gain returns to the depth-based amplitude.
        Assert.Equal(0.2f + DeepService.Instance.Progress * 2, Gain, 4);
    }

    [Fact]
    public void BackgroundRisesWrapsAndStops()
    {
        UnityEngine.Random.InitState(1);
        Host.Load();
        var (first, second) = (Position("Background1").y, Position("Background2").y);
        Host.Wait(1);
        Assert.Equal(first + 1, Position("Background1").y, 3);
        Assert.Equal(second + 1, Position("Background2").y, 3);
        Until(() => Position("Background1").y < -6.9f, 15);
        // Once Background1 has dropped below −6.9, its y rotation is no longer zero.
        Assert.NotEqual(0, Host.Find("Background1").transform.rotation.eulerAngles.y);

        Host.Call("EarthAmbient", "Disable");
        (first, second) = (Position("Background1").y, Position("Background2").y);
        Host.Wait(1);
        // With EarthAmbient disabled, neither background moves; enabling it resumes the rise for
        // both.
        Assert.Equal((first, second), (Position("Background1").y, Position("Background2").y));
        Host.Call("EarthAmbient", "Enable");
        Host.Wait(1);
        Assert.True(Position("Background1").y > first && Position("Background2").y > second);
    }

    [Fact]
    public void AudioPlaysOnItsSourcesAndVolumesReadBack()
    {
        Host.Load();
        var audio = AudioManager.Instance;
        // The default effects volume is 0.5, and SfxSlider shows that same value.
        Assert.Equal(0.5f, audio.SfxVolume, 4);
        Assert.Equal(0.5f, Get<Slider>("SfxSlider").value, 4);

        Host.Call("AudioManager", "PlayMusic", "Theme");
        var music = Get<AudioSource>("Music");
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal("Theme", music.clip.name);
        Host.Call("AudioManager", "PlaySfx", "Win");
        Assert.Equal("Win", Played("Sfx"));

        Host.Call("AudioManager", "SetVolume", "MusicVolume", "0");
        // A volume of 0 reads back as 0.0001, not 0, and muting effects reads back the same floor.
        Assert.Equal(0.0001f, audio.MusicVolume, 6);
        Host.Call("AudioManager", "UnmuteMusic");
        Assert.Equal(1, audio.MusicVolume);
        Host.Call("AudioManager", "MuteSfx");
        Assert.Equal(0.0001f, audio.SfxVolume, 6);
        Assert.False(audio.IsSfxOn);
        Host.Call("AudioManager", "UnmuteSfx");
        Assert.True(audio.IsSfxOn);
        Host.Call("AudioManager", "MuteMusic");
        Assert.False(audio.IsMusicOn);

        Host.Call("SfxSlider", "value", "0.25");
        Assert.Equal(0.25f, audio.SfxVolume, 4);
    }

    [Fact]
    public void PlayerWalksAlongTheViewAndLooksAtItsSensitivity()
    {
        Start(1);
        Host.Mouse(90, 0);
        var step = Walk(1);
        // After a 90-degree turn, W walks along +x at about 3 units per second with no z drift.
        Assert.InRange(step.x, 3, 3.1f);
        Assert.Equal(0, step.z, 3);

        var axes = Get<CinemachineInputAxisController>("PlayerCamera").Controllers;
        var view = Host.Find("PlayerCamera").transform;
        Host.Call("Player", "SetSensitivity", "100", "0.01");
        // SetSensitivity(100, 0.01) gives gains 50 and −0.1, the vertical one negated.
        Assert.Equal((50f, -0.1f), (axes[0].Input.Gain, axes[1].Input.Gain));
        Host.Mouse(1, 10);
        // Mouse(1, 10) then adds 1 × 50 to the yaw, 90 + 50 = 140, and 10 × −0.1 = −1 to the
        // pitch, which wraps to 359.
        Assert.Equal(140, view.rotation.eulerAngles.y, 3);
        Assert.Equal(359, view.rotation.eulerAngles.x, 3);
        Host.Call("Player", "SetXSensitivity", "2");
        Host.Call("Player", "SetYSensitivity", "3");
        Assert.Equal((2f, -3f), (axes[0].Input.Gain, axes[1].Input.Gain));
        Host.Call("Player", "ResetSensitivity");
        // The reset gains are 1 and −1.
        Assert.Equal((1f, -1f), (axes[0].Input.Gain, axes[1].Input.Gain));

        Host.Call("Player", "Disable");
        Host.Mouse(10, 0);
        Assert.Equal(Vector3.zero, Walk(1));
        // A disabled player ignores the mouse: yaw stays at 140. Once enabled, Mouse(10, 0) at
        // gain 1 gives 150.
        Assert.Equal(140, view.rotation.eulerAngles.y, 3);
        Host.Call("Player", "Enable");
        Host.Mouse(10, 0);
        Assert.Equal(150, view.rotation.eulerAngles.y, 3);
        Assert.NotEqual(Vector3.zero, Walk(1));
    }
}
