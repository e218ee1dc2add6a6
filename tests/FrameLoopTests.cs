using NUnit.Framework;
using UnityEngine;

public class FrameLoopTests
{
    [SetUp]
    public void SetUp()
    {
        Application.writeLogToConsole = false;
        EngineLoop.Reset();
    }

    [Test]
    public void FlickerTurnsItsLightOffAndOnAgainThroughTheFrameLoop()
    {
        var light = new GameObject("Light");
        var flicker = new GameObject("Flicker").AddComponent<ZS_flicker>();
        flicker._lightObject = light;

        int turnedOff = 0, turnedOn = 0;
        bool wasActive = true;
        for (int frame = 0; frame < 60 * 12; frame++)
        {
            EngineLoop.Step();
            if (wasActive && !light.activeSelf) turnedOff++;
            if (!wasActive && light.activeSelf) turnedOn++;
            wasActive = light.activeSelf;
        }

        Assert.That(turnedOff, Is.GreaterThan(0));
        Assert.That(turnedOn, Is.GreaterThan(0));

        Object.Destroy(flicker.gameObject);
        EngineLoop.Step();
        bool stateAfterDestroy = light.activeSelf;
        EngineLoop.RunFrames(60 * 6);
        Assert.That(light.activeSelf, Is.EqualTo(stateAfterDestroy), "a destroyed behaviour's coroutine must stop");
    }
}
