/*
 * Slides two doors between their closed and open local positions. Open sets the direction, plays
 * the open or close sound and enables the component. Update then moves currentProgress toward 1 or
 * 0, shapes the motion through animationCurve and snaps to the end pose. At the end it disables
 * itself, so it costs nothing while idle. The collision object stays active except when progress
 * is exactly 1, so only fully open doors let players through.
 */
using UnityEngine;

public class ZS_ElevatorSystemDoors : ZS_MonoBehaviour
{
    [System.Serializable]
    private struct Door
    {
        public Transform door;
        public Vector3 open;
        public Vector3 closed;
    }

    [SerializeField]
    private Door leftDoor;

    [SerializeField]
    private Door rightDoor;

    [SerializeField]
    private float doorSpeed = 1.0f;

    [SerializeField]
    private AnimationCurve animationCurve;

    [SerializeField]
    private AudioCollection audioCollectionOpen;

    [SerializeField]
    private AudioCollection audioCollectionClose;

    [SerializeField]
    private AudioCollection audioCollectionFloorReached;

    [SerializeField]
    private ZS_AudioController audioController;

    [SerializeField]
    private Transform doorCollisions;

    private bool isOpen = false;
    private float currentProgress = 0.0f;

    protected override void OnValidate()
    {
        base.OnValidate();

        // Update divides by doorSpeed, so it must stay positive.
        if (doorSpeed <= 0.0f)
        {
            doorSpeed = 0.001f;
        }
    }

    protected void Update()
    {
        if (isOpen)
        {
            // doorSpeed is the duration of a full swing in seconds. For example, doorSpeed 2 at 60
            // fps adds about 0.0083 per frame and reaches 1 after 2 seconds.
            currentProgress += Time.deltaTime / doorSpeed;

            if (currentProgress >= 1.0f)
            {
                currentProgress = 1.0f;
                leftDoor.door.localPosition = leftDoor.open;
                rightDoor.door.localPosition = rightDoor.open;
                // Turning the component off stops Update until the next Open call turns it back
                // on.
                enabled = false;
                // The floor-reached sound plays only when an opening finishes, not when the doors
                // finish closing.
                audioController.PlayOneShot(audioCollectionFloorReached);
            }
            else
            {
                leftDoor.door.localPosition = Vector3.Lerp(leftDoor.closed, leftDoor.open, animationCurve.Evaluate(currentProgress));
                rightDoor.door.localPosition = Vector3.Lerp(rightDoor.closed, rightDoor.open, animationCurve.Evaluate(currentProgress));
            }

            doorCollisions.gameObject.SetActive(currentProgress < 1.0f);
        }
        else
        {
            currentProgress -= Time.deltaTime / doorSpeed;

            if (currentProgress <= 0.0f)
            {
                currentProgress = 0.0f;
                leftDoor.door.localPosition = leftDoor.closed;
                rightDoor.door.localPosition = rightDoor.closed;
                enabled = false;
            }
            else
            {
                leftDoor.door.localPosition = Vector3.Lerp(leftDoor.closed, leftDoor.open, animationCurve.Evaluate(currentProgress));
                rightDoor.door.localPosition = Vector3.Lerp(rightDoor.closed, rightDoor.open, animationCurve.Evaluate(currentProgress));
            }

            // While closing, the barrier comes back as soon as progress drops below 1.
            doorCollisions.gameObject.SetActive(currentProgress < 1.0f);
        }
    }

    public void Open(bool shouldOpen)
    {
        // A repeated request for the current state does nothing, so the sounds do not replay and
        // the animation does not restart.
        if (isOpen != shouldOpen)
        {
            if (shouldOpen)
            {
                audioController.PlayOneShot(audioCollectionOpen);
            }
            else
            {
                audioController.PlayOneShot(audioCollectionClose);
            }

            isOpen = shouldOpen;
            enabled = true;
        }
    }
}
