/*
 * Stores three independent float curves, one per axis, and samples them at the same time to give a
 * vector. EaseInOut builds each axis as an ease-in-out curve between the matching start and end
 * components.
 */
using UnityEngine;

[System.Serializable]
public struct AnimationCurveVector3
{
    AnimationCurve x;
    AnimationCurve y;
    AnimationCurve z;
    public ZS_Vector3 Evaluate(float time)
    {
        // A default value of this struct has null curves, so Evaluate works only after the curves
        // are assigned, as EaseInOut does.
        return new ZS_Vector3(x.Evaluate(time), y.Evaluate(time), z.Evaluate(time));
    }
    public static AnimationCurveVector3 EaseInOut(float timeStart, ZS_Vector3 valueStart, float timeEnd, ZS_Vector3 valueEnd)
    {
        // The local becomes usable only once all three fields are assigned, which the next three
        // lines do before it is returned.
        AnimationCurveVector3 cv;
        cv.x = AnimationCurve.EaseInOut(timeStart, valueStart.x, timeEnd, valueEnd.x);
        cv.y = AnimationCurve.EaseInOut(timeStart, valueStart.y, timeEnd, valueEnd.y);
        cv.z = AnimationCurve.EaseInOut(timeStart, valueStart.z, timeEnd, valueEnd.z);

        return cv;
    }
}
