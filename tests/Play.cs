using System;
using System.IO;
using System.Linq;
using Game._Scripts.HeatSystem;
using Game._Scripts.Interactions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scene as the host's input lines do.</summary>
public static class Play
{
    /// <summary>Loads the scene and presses Play; the seed makes the breakdowns repeatable.</summary>
    public static void Start(int seed)
    {
        UnityEngine.Random.InitState(seed);
        Host.Load();
        Host.Click("PlayButton");
    }

    public static T Get<T>(string name) => Host.Find(name).GetComponent<T>();
    public static bool Shown(string name) => Host.Find(name).activeInHierarchy;
    public static bool Broken(string name) => Get<IInteractable>(name).IsActive;
    public static float Temperature => HeatService.Instance.Temperature;
    public static string Played(string name) => Get<AudioSource>(name).played.LastOrDefault()?.name;
    public static float Gain => Get<Unity.Cinemachine.CinemachineBasicMultiChannelPerlin>("PlayerCamera").AmplitudeGain;
    public static Vector3 Position(string name) => Host.Find(name).transform.position;

    /// <summary>Runs frames until done, failing after the given game seconds.</summary>
    public static void Until(Func<bool> done, float seconds = 60)
    {
        for (var frames = (int)(seconds * 60); !done(); frames--)
        {
            Assert.True(frames > 0, "did not happen in time");
            PlayerLoop.RunFrame();
        }
    }

    /// <summary>Aims at the machine, presses and releases E.</summary>
    public static void Use(string name)
    {
        Host.Look(name);
        Host.Key("E", true);
        Host.Key("E", false);
    }

    /// <summary>What Debug.Log printed while the action ran.</summary>
    public static string Logged(Action action)
    {
        var was = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(was); }
        return log.ToString();
    }
}
