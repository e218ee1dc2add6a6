/*
 * Runs a day-night cycle, marked obsolete. Each frame it advances a serialized clock, normalises
 * it so that 12 hours equal 1, and pitches the sun transform by the time elapsed since startOfDay.
 * Sun colour, intensity and ambient intensity are interpolated between the sunColours keyframes
 * around the current time. A change to timeScale is pushed into Unity's global time scale.
 */
using System;
using UnityEngine;

[Obsolete("We using the proper weather system now")]
public class ZS_Environment : ZS_MonoBehaviour
{
    [System.Serializable]
    public struct Time
    {
        public int hour;
        public int minute;
        public float second;

        /// <summary>
        /// Each unit is a fraction of 12 hours, so kHour is 1/12, 12:00:00 normalises to 1 and a
        /// full day spans 2.
        /// </summary>
        public const double kHour = 60.0 * 60.0 / (12.0 * 60.0 * 60.0);
        public const double kMinute = 60.0 / (12.0 * 60.0 * 60.0);
        public const double kSecond = 1.0 / (12.0 * 60.0 * 60.0);

        public Time(double newTime)
        {
            // Converts back from the normalised value. For example, 0.5 gives 6 hours with no
            // remainder, so minute and second are 0.
            hour = Mathf.FloorToInt((float)(newTime / kHour));
            newTime -= (hour * kHour);
            minute = Mathf.FloorToInt((float)(newTime / kMinute));
            newTime -= (minute * kMinute);
            second = (float)(newTime / kSecond);
        }

        /// <summary>
        /// Subtracts field by field with no borrowing, so a result can have negative fields until
        /// WrapTime is applied.
        /// </summary>
        public static Time operator -(Time lhs, Time rhs)
        {
            Time newTime;
            newTime.hour = lhs.hour - rhs.hour;
            newTime.minute = lhs.minute - rhs.minute;
            newTime.second = lhs.second - rhs.second;
            return newTime;
        }

        public double currentTime { get { return GetNormalisedTime(this); } }
    }

    [System.Serializable]
    private struct SunState
    {
        public string referenceName;
        public Color color;
        public float intensity;
        public float ambientIntensity;

        public static SunState Lerp(SunState lhs, SunState rhs, float time)
        {
            SunState sun;
            sun.color = Color.Lerp(lhs.color, rhs.color, time);
            sun.intensity = Mathf.Lerp(lhs.intensity, rhs.intensity, time);
            sun.ambientIntensity = Mathf.Lerp(lhs.ambientIntensity, rhs.ambientIntensity, time);
            // The reference name is taken from lhs and is not blended.
            sun.referenceName = lhs.referenceName;
            return sun;
        }
    }

    [System.Serializable]
    private struct SunColour
    {
        public SunState sun;
        public Time time;
    }

    [SerializeField] private float timeMultiplayer = 1.0f;
    [SerializeField] private Transform sunTransform;
    [SerializeField] private Light sun;
    [SerializeField] Time currentTime;
    [SerializeField] Time startOfDay;
    [SerializeField] SunColour[] sunColours;

    public float timeScale = 1.0f;
    public float lastScale = 1.0f;

    protected override void OnValidate()
    {
        base.OnValidate();

        WrapTime(ref currentTime);
        WrapTime(ref startOfDay);

        if (sun != null && sunTransform != null)
        {
            UpdateTime();
        }
    }

    protected void Update()
    {
        // The clock advances by frame time times timeMultiplayer per frame.
        currentTime.second += UnityEngine.Time.deltaTime * timeMultiplayer;
        WrapTime(ref currentTime);
        UpdateTime();

        if (lastScale != timeScale)
        {
            // Assigns the global time scale only when the value changes.
            UnityEngine.Time.timeScale = lastScale = timeScale;
        }
    }

    private void UpdateTime()
    {
        double startOfDayTime = startOfDay.currentTime;
        double currentTime = this.currentTime.currentTime;

        double advance = currentTime - startOfDayTime;
        // Folds the time since start of day into 0..2, which spans 24 hours of sun arc.
        while (advance > 2.0)
            advance -= 2.0;
        while (advance < 0.0)
            advance += 2.0;

        // Maps that range onto -90 to 270 degrees of sun pitch.
        double sunRotateX = 180 * advance + -90;

        ZS_Vector3 rotation = sunTransform.localEulerAngles;
        rotation.x = (float)sunRotateX;
        sunTransform.localEulerAngles = rotation;

        // A single keyframe sets only the colour. An empty array leaves the light untouched.
        if (sunColours.Length == 1)
        {
            sun.color = sunColours[0].sun.color;
        }
        else if (sunColours.Length > 1)
        {
            // indexA ends on the last keyframe, in array order, that is earlier than now, so the
            // keyframes are expected to be in ascending time. The default of the last entry covers
            // times before the first keyframe by wrapping around.
            int indexA = sunColours.Length - 1;

            for (int i = 0; i < sunColours.Length; ++i)
            {
                SunColour sunColour = sunColours[i];
                if (sunColour.time.currentTime < currentTime)
                {
                    indexA = i;
                }
            }

            SunColour colourA = sunColours[indexA];
            // The next keyframe is used as the target, wrapping to index 0 after the last one.
            SunColour colourB = sunColours[sunColours.Length == indexA + 1 ? 0 : indexA + 1];
            // Wrapping handles a span that crosses midnight. For example, A at 20:00 and B at
            // 04:00 differ by -16 hours, which WrapTime carries into the day.
            Time rangeA = colourB.time - colourA.time;
            WrapTime(ref rangeA);

            // Compares the current time with colour A and colour B to calculate how much we should lerp between them.
            double progress = ZS_Utilities.WrapNumber((float)(currentTime - colourA.time.currentTime), 0.0f, 2.0f) / rangeA.currentTime;

            SunState sun = SunState.Lerp(colourA.sun, colourB.sun, (float)progress);

            this.sun.color = sun.color;
            this.sun.intensity = sun.intensity;
            UnityEngine.RenderSettings.ambientIntensity = sun.ambientIntensity;
        }
    }

    private static void WrapTime(ref Time time)
    {
        // Carries overflow or underflow of seconds into minutes, then of minutes into hours, then
        // wraps the hour through ZS_Utilities.WrapNumber.
        while (time.second < 0.0f)
        {
            time.second += 60.0f;
            time.minute--;
        }
        while (time.second > 60.0f)
        {
            time.second -= 60.0f;
            time.minute++;
        }
        while (time.minute < 0)
        {
            time.minute += 60;
            time.hour--;
        }
        while (time.minute > 60)
        {
            time.minute -= 60;
            time.hour++;
        }

        time.hour = ZS_Utilities.WrapNumber(time.hour, 0, 24);
    }

    private static double GetNormalisedTime(Time time)
    {
        return (time.hour * Time.kHour) + (time.minute * Time.kMinute) + (time.second * Time.kSecond);
    }

    public Time GetCurrentTime()
    {
        return currentTime;
    }

    public void SetCurrentTime(Time time)
    {
        currentTime = time;
    }
}
