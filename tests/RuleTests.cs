/*
 * Checks that machines ignore their fixes while they still work, and that the keypad accepts
 * clicks only inside its close-up; each test seeds the run with Start, drives input through Host,
 * then reads scene state.
 */
using TMPro;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>The rules and branches that the jobs rest on, beyond the job tests' own paths.</summary>
public class RuleTests
{
    [Fact]
    public void WorkingMachinesRefuseTheirFix()
    {
        Start(1);
        Host.Call("HeatService", "Disable");
        Host.Look("CircleLever");
        Host.Key("E", true);
        // E is held for a second before release, so the refusal is checked against a held press
        // rather than a tap.
        Host.Wait(1);
        Host.Key("E", false);
        Assert.Equal(0, Host.Find("Wheel").transform.rotation.eulerAngles.y);
        Assert.False(Shown("ValveSound"));

        foreach (var closeUp in new[] { "ElectricBox", "Navigation", "Oscelograph", "AdminComputer" })
        {
            Use(closeUp);
            Assert.False(Shown(closeUp + "Camera"));
        }
        Assert.Equal((CursorLockMode.Locked, true), (Cursor.lockState, Shown("Crosshair")));
    }

    [Fact]
    public void KeypadTakesKeysOnlyInTheCloseUp()
    {
        Start(9);
        Until(() => Broken("ElectricBox"));
        var entered = Get<TMP_Text>("BoxEntered");
        Host.Click("Key1");
        Assert.Equal("", entered.text);
        Use("ElectricBox");
        Host.Click("Key1");
        Assert.Equal("1", entered.text);
        // After leaving the close-up, Key2's click keeps the text at "1", yet its button animation
        // still plays.
        Host.Key("Escape", true);
        Host.Key("Escape", false);
        Host.Click("Key2");
        Assert.Equal("1", entered.text);
        Assert.Equal("ClickAnimation", Get<Animator>("Key2").state);
    }
}
