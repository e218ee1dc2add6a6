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

    WheelCollider Wheel(string name)
    {
        return car.transform.Find(name).GetComponent<WheelCollider>();
    }

    [Test]
    public void PoliceCarDrivesTowardItsTargetAndBrakesThere()
    {
        Assert.That(car.transform.Find("Lights/Red").gameObject.activeSelf, Is.True, "lights on");
        Assert.That(car.transform.Find("Siren").gameObject.activeSelf, Is.True, "siren on");

        ai.SetTarget(new Vector3(10, 0, 10));
        EngineLoop.RunFrames(30);
        Assert.That(Wheel("WheelBL").motorTorque, Is.GreaterThan(390f), "rear wheels drive");
        Assert.That(Wheel("WheelFL").motorTorque, Is.EqualTo(0f));
        Assert.That(Wheel("WheelFR").steerAngle, Is.GreaterThan(25f), "steers right toward the target");
        Assert.That(Wheel("WheelBR").brakeTorque, Is.LessThan(1f));
        Assert.That(car.transform.Find("BrakeLights").gameObject.activeSelf, Is.False);
        Assert.That(car.transform.Find("WheelFR/Mesh").rotation.eulerAngles.y, Is.EqualTo(Wheel("WheelFR").steerAngle).Within(0.01f), "wheel meshes follow");

        car.transform.position = new Vector3(9, 0, 11);
        EngineLoop.RunFrames(30);
        Assert.That(ai.IsTargetReachedAndStopped(), Is.True);
        Assert.That(Wheel("WheelBL").motorTorque, Is.LessThan(1f));
        Assert.That(Wheel("WheelBL").brakeTorque, Is.GreaterThan(790f), "brakes within the braking distance");
        Assert.That(car.transform.Find("BrakeLights").gameObject.activeSelf, Is.True);
        Assert.That(TestGame.Errors, Is.Empty);
    }

    [Test]
    public void ForcedTargetSkipsSmoothingAndSteeringIsClampedAndIgnoresHeight()
    {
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
