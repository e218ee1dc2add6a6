/*
 * Plays a sound when the attached Button is clicked while it is not interactable, giving feedback
 * on disabled buttons. A separate pointer-click component is used, because a Button's own onClick
 * does not fire while the Button is non-interactable.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ZS_PlaySoundOnButtonPressInactive : ZS_MonoBehaviour
{
    [SerializeField]
    private AudioMixerGroup audioMixerGroup;
    [SerializeField]
    private AudioCollection soundCollection;

    private Button button;
    private ZS_OnPointerClick onPointerClick;

    protected void Awake()
    {
        // RequireComponent makes sure a Button is present to fill this field.
        GetComponent(out button);
        ZS_UISoundManager.ReserveInstances(soundCollection, audioMixerGroup, 3);
        // The click listener is added here once, in Awake.
        onPointerClick = GetOrAddComponent<ZS_OnPointerClick>();
        onPointerClick.Callback.AddListener(OnClick);
    }
    protected override void OnValidate()
    {
        base.OnValidate();
    }
    private void OnClick()
    {
        if (!button.interactable)
        {
            ZS_UISoundManager.Play(soundCollection, this);
        }
    }
}
