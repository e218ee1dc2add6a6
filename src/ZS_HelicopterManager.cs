/*
 * Drives a helicopter's rotor animation and engine sound from one rotor speed value. The setters,
 * or SetState from an asset, change only the target. LateUpdate moves the current speed toward the
 * target in linear steps and pushes it to the Animator and the audio pitch. Both components are
 * fetched from the same GameObject in Awake.
 */
using UnityEngine;

public class ZS_HelicopterManager : ZS_MonoBehaviour
{
    [SerializeField]
    private float volumeModifier = 1.0f;

    [SerializeField]
    private float transitionSpeed = 2.0f;

    [SerializeField]
    private float targetRotorSpeed;
    private float currentRotorSpeed;

    private AudioSource helicopterSound;
    private Animator animator;

    protected void Awake()
    {
        // Starts at the target speed, so there is no spin-up on spawn.
        currentRotorSpeed = targetRotorSpeed;

        GetComponent(out animator);
        GetComponent(out helicopterSound);
        helicopterSound.playOnAwake = false;
        helicopterSound.Play();

        UpdateValues();
    }

    protected void LateUpdate()
    {
        float targetAmount = (targetRotorSpeed - currentRotorSpeed);
        float progress = Mathf.Abs(targetAmount);
        if (progress > 0.0f)
        {
            // transitionSpeed is the number of seconds per unit of speed change. For example, 2
            // gives 0.5 units per second, so going from 0 to 1 takes 2 seconds.
            float deltaAlpha = (1.0f / transitionSpeed) * Time.deltaTime;
            // Snaps to the target when the remaining gap is smaller than one step, so the speed
            // does not overshoot and oscillate.
            if (progress < deltaAlpha)
            {
                currentRotorSpeed = targetRotorSpeed;
            }
            else
            {
                currentRotorSpeed += deltaAlpha * Mathf.Sign(targetAmount);
            }

            UpdateValues();
        }
    }

    private void UpdateValues()
    {
        // The pitch is clamped to 0..1, while the Animator receives the unclamped speed.
        helicopterSound.pitch = Mathf.Clamp(currentRotorSpeed, 0.0f, 1.0f);
        animator.SetFloat("RotorMultiplier", currentRotorSpeed);
    }

    public void SetRotorSpeed(float target)
    {
        targetRotorSpeed = target;
    }

    public void SetRotorTransitionSpeed(float target)
    {
        transitionSpeed = target;
    }

    public void SetDoorLeft(bool open)
    {
        int hash = Animator.StringToHash("LeftDoorOpen");
        animator.SetBool(hash, open);
    }

    public void SetDoorRight(bool open)
    {
        int hash = Animator.StringToHash("RightDoorOpen");
        animator.SetBool(hash, open);
    }

    /// <summary>
    /// Applies only the fields whose enabled flag is set and leaves the rest unchanged. A null
    /// state is logged and ignored.
    /// </summary>
    public void SetState(ZS_HelicopterState state)
    {
        if (state == null)
        {
            Debug.LogError("NULL state has been passed in to " + UnityUtilities.GetFullName(this));
            return;
        }

        if (state.rotorSpeed.enabled)
        {
            SetRotorSpeed(state.rotorSpeed.target);
        }

        if (state.rotorTransitionSpeed.enabled)
        {
            SetRotorTransitionSpeed(state.rotorTransitionSpeed.target);
        }

        if (state.leftDoorOpen.enabled)
        {
            SetDoorLeft(state.leftDoorOpen.target);
        }

        if (state.rightDoorOpen.enabled)
        {
            SetDoorRight(state.rightDoorOpen.target);
        }
    }
}
