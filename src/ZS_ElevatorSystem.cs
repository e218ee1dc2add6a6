/*
 * Moves the game between floors and plays the elevator music. TransportTo asks the game manager
 * client to change the floor index and sets a deadline elevatorChangeTime seconds ahead. Update
 * polls that deadline and reports completion back to the manager. While enabled, it listens for
 * floor-change callbacks: it restarts the music at full target volume when a change is pending,
 * and fades it to zero once the change lands.
 */
using UnityEngine;

public class ZS_ElevatorSystem : ZS_MonoBehaviour, ZS_IOnLevelIndexChangePending, ZS_IOnLevelIndexChanged
{
    [SerializeField]
    private Floor[] floors;

    [SerializeField]
    private ZS_AudioController elevatorMusic;

    [SerializeField]
    private float elevatorChangeTime = 5.0f;
    private float changeFinished = 0.0f;

    protected void OnEnable()
    {
        GlobalCallbackSystem.RegisterCallback(this as ZS_IOnLevelIndexChangePending);
        GlobalCallbackSystem.RegisterCallback(this as ZS_IOnLevelIndexChanged);
    }

    protected void OnDisable()
    {
        GlobalCallbackSystem.UnregisterCallback(this as ZS_IOnLevelIndexChangePending);
        GlobalCallbackSystem.UnregisterCallback(this as ZS_IOnLevelIndexChanged);
    }

    protected void Update()
    {
        // A changeFinished of zero means no transfer is in progress. It is cleared before the
        // manager call, so each TransportTo produces one finish report.
        if (changeFinished != 0.0f && changeFinished <= Time.time)
        {
            changeFinished = 0.0f;
            SingletonBase<ZS_GameManagerClient>.Instance.ChangeFloorIndexFinished();
        }
    }

    public void TransportTo(int targetFloor)
    {
        SingletonBase<ZS_GameManagerClient>.Instance.ChangeFloorIndex(targetFloor);
        changeFinished = Time.time + elevatorChangeTime;
    }

    void ZS_IOnLevelIndexChangePending.OnLevelIndexChangePending(int before, int after)
    {
        elevatorMusic.Stop();
        elevatorMusic.SetTargetVolume(1.0f);
        elevatorMusic.Play((AudioClip)null, -1.0f);
    }

    void ZS_IOnLevelIndexChanged.OnLevelIndexChanged(int before, int after)
    {
        elevatorMusic.SetTargetVolume(0.0f);
    }

    [System.Serializable]
    private struct Floor
    {
        public ZS_ElevatorSystemDoors doors;
    }
}
