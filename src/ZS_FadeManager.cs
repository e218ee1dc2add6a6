/*
 * Fades a full-screen image from one colour to another over time, using a single persistent
 * instance that is created on first use. The static Fade calls first make sure an instance exists,
 * loading it from a Resources prefab if needed. They then replace any running fade with a new task
 * stamped with the current time. LateUpdate advances that task each frame: it lerps the image
 * colour, reports progress to an optional callback, and clears the task once its end time has
 * passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZS_FadeManager : PersistentSingleton<ZS_FadeManager>
{

    private class FadeTask
    {
        public float startTime;

        public float duration;

        public Color startColour;

        public Color endColour;

        /// <summary>
        /// Optional; it receives the lerp factor each frame and exactly 1 once the fade ends.
        /// </summary>
        public Callback notifyUpdate;
    }

    public delegate void Callback(float progress);

    #region Serialised Variables

#pragma warning disable 649

    [SerializeField] private Canvas canvas;

    [SerializeField] private Image image;

#pragma warning restore 649
    #endregion

    #region Private Members

    /// <summary>
    /// Only one fade runs at a time, and a new Fade call overwrites it, so the replaced task's
    /// callback never receives its final 1.
    /// </summary>
    private FadeTask currentTask;

    #endregion

    #region Unity Method

    protected void LateUpdate()
    {
        // When the serialised image is missing, the error is logged and the frame is skipped
        // instead of throwing.
        if (image == null)
        {
            DebugWrapper.LogException("The image is null, not sure how this could have happened");
            return;
        }

        if (currentTask != null)
        {
            float endTime = currentTask.startTime + currentTask.duration;

            // Once past the end, the callback gets 1 and the task is dropped without writing the
            // colour again, so the image keeps the colour set on the last frame before the end.
            if (endTime < Time.time)
            {
                if (currentTask.notifyUpdate != null)
                {
                    currentTask.notifyUpdate(1.0f);
                }

                currentTask = null;
                return;
            }

            // Progress between the start and end times, used both for the callback and as the lerp
            // factor.
            float alpha = UnityUtilities.CalculatePercentage(Time.time, currentTask.startTime, endTime);

            if (currentTask.notifyUpdate != null)
            {
                currentTask.notifyUpdate(alpha);
            }

            Color lerped = Color.Lerp(currentTask.startColour, currentTask.endColour, alpha);
            image.color = lerped;
        }
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Fades from one colour to another over a given time period
    /// </summary>
    /// <param name="time"></param>
    /// <param name="startColor"></param>
    /// <param name="endColor"></param>
    /// <param name="notifyUpdate"></param>
    public static void Fade(float time, Color startColor, Color endColor, Callback notifyUpdate = null)
    {
        CreationLogic();
        Instance.FadeInternal(time, startColor, endColor, notifyUpdate);
    }

    /// <summary>
    /// Overload with no start colour; the fade begins from whatever colour the image currently
    /// shows.
    /// </summary>
    public static void Fade(float time, Color endColor, Callback notifyUpdate = null)
    {
        CreationLogic();
        Instance.FadeInternal(time, endColor, notifyUpdate);
    }

    private void FadeInternal(float time, Color startColor, Color endColor, Callback notifyUpdate = null)
    {
        FadeTask task = new FadeTask
        {
            startTime = Time.time,
            duration = time,
            startColour = startColor,
            endColour = endColor,
            notifyUpdate = notifyUpdate
        };

        currentTask = task;
    }

    private void FadeInternal(float time, Color endColor, Callback notifyUpdate = null)
    {
        FadeTask task = new FadeTask
        {
            startTime = Time.time,
            duration = time,
            startColour = image.color,
            endColour = endColor,
            notifyUpdate = notifyUpdate
        };

        currentTask = task;
    }

    /// <summary>
    /// Spawns the manager from the FadeCanvas prefab in Resources when none exists, so callers
    /// never need to place one in a scene.
    /// </summary>
    private static void CreationLogic()
    {
        if (Instance == null)
        {
            Instantiate<ZS_FadeManager>(Resources.Load<ZS_FadeManager>("Helpers/FadeCanvas"));
        }
    }
    #endregion
}
