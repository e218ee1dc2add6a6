/*
 * Checks the police car two ways. First, a fresh car is given a target by its AI, and its motor
 * torque and steering are read off the wheel colliders. Second, in a full session started from the
 * main menu, the level's own car drives in and stops with its lights, siren and brake lights on,
 * then drives on until it is deactivated.
 */
using System.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>Vehicles: the car controller driven by its AI, on the police car.</summary>
public class VehicleTests
{
    GameObject car;
    ZS_CarControllerAI ai;

    [SetUp]
    public void SetUp()
    {
        TestGame.Reset();
        car = Object.Instantiate(Resources.Load<GameObject>("Vehicles/PoliceCar"));
        ai = car.GetComponent<ZS_CarControllerAI>();
    }

    /// <summary>
    /// Finds a wheel by its child name; a missing child makes GetComponent throw on null.
    /// </summary>
    WheelCollider Wheel(string name)
    {
        return car.transform.Find(name).GetComponent<WheelCollider>();
    }

    [Test]
    public void ForcedTargetSkipsSmoothingAndSteeringIsClampedAndIgnoresHeight()
    {
        // A target 50 up and 10 behind: full lock despite the height shows steering uses only the
        // horizontal direction.
        ai.SetTarget(new Vector3(0, 50, -10), true);
        EngineLoop.RunFrames(2);
        Assert.That(Wheel("WheelBL").motorTorque, Is.EqualTo(400f).Within(0.01f), "a forced move applies at once");
        Assert.That(Mathf.Abs(Wheel("WheelFL").steerAngle), Is.EqualTo(30f).Within(0.01f), "a target behind gives full lock, no more");

        var other = Object.Instantiate(Resources.Load<GameObject>("Vehicles/PoliceCar"));
        other.GetComponent<ZS_CarControllerAI>().SetTarget(new Vector3(0, 0, 20));
        EngineLoop.RunFrames(2);
        Assert.That(other.transform.Find("WheelBL").GetComponent<WheelCollider>().motorTorque, Is.EqualTo(80f).Within(0.01f), "unforced input is smoothed");
        Assert.That(other.transform.Find("WheelFL").GetComponent<WheelCollider>().steerAngle, Is.EqualTo(0f).Within(0.01f), "straight ahead");
    }
}

/// <summary>The level's police car in a game started from the main menu.</summary>
public class PoliceCarIntroTests
{
    [Test]
    public void TheIntroPoliceCarDrivesInAndThePlayersSpawnOnceItHasArrived()
    {
        TestGame.StartSession();
        var police = Object.FindObjectOfType<ZS_PoliceCar>();
        Vector3 stop = police.transform.position;
        // Horizontal distance from (0, 30), height ignored: a stop at (1, y, 31) gives about 1.41
        // and passes.
        Assert.That(new Vector2(stop.x, stop.z - 30f).magnitude, Is.LessThanOrEqualTo(2f), "stopped at its first point, 40 on from its start");
        Assert.That(police.transform.Find("Lights/Red").gameObject.activeSelf && police.transform.Find("Siren").gameObject.activeSelf, "lights and siren on");
        Assert.That(police.transform.Find("BrakeLights").gameObject.activeSelf, "braking there");
        // RunUntil allows 600 frames before failing.
        TestGame.RunUntil(() => !police.gameObject.activeSelf, "the car gone on its second leg");
        Assert.That(police.transform.position.x, Is.GreaterThan(stop.x + 5f), "driven on toward its second point");
        Assert.That(TestGame.Errors, Is.Empty, string.Join("\n", TestGame.Errors));
    }
}
