/*
 * Blocks a weapon from firing while it is overheated. Each Fire event adds heat; when heat reaches
 * the limit it is pinned there and the weapon is marked overheated. Update then cools it at a
 * fixed rate per second. Firing is allowed again only once heat has fallen all the way to zero,
 * not merely below the limit. The heat fraction tints the emission colour of an optional renderer.
 */
using System;
using UnityEngine;

public class ZS_WeaponOverheattingController : ZS_Behaviour_Base,
    ZS_IWeaponFireController
{
    [Serializable]
    private struct OverheatingVisual
    {
        [SerializeField]
        public MeshRenderer meshRenderer;

        [SerializeField]
        public Color colourNormal;

        [SerializeField]
        public Color colourOverheating;

        [SerializeField]
        public AnimationCurve colourModifier;

        [SerializeField]
        public AnimationCurve colourModifierOverheat;
    }

    [SerializeField]
    private DatabaseValueFloat overheatingLimit;

    [SerializeField]
    private DatabaseValueFloat overheatingIncrease;

    [SerializeField]
    private DatabaseValueFloat overheatingDecrease;

    private float currentOverheating;

    private bool overheated;

    [SerializeField]
    private OverheatingVisual overheatingVisual;

    [SerializeField]
    private ZS_AudioController overheatAudioController;

    [SerializeField]
    private AudioCollection overheatAudioCollection;


    protected override void Awake()
    {
        base.Awake();

        ListenForEvents("Fire", OnFireEvent);

        if (overheatingVisual.meshRenderer != null)
        {
            // Copies the material, so changing its emission colour affects only this renderer and
            // not every object sharing the original material.
            overheatingVisual.meshRenderer.material = Instantiate(overheatingVisual.meshRenderer.material);
            overheatingVisual.meshRenderer.material.EnableKeyword("_EMISSION");
        }
    }

    bool ZS_IWeaponFireController.IsFiringAllowed()
    {
        return !overheated;
    }

    protected void Update()
    {
        if (currentOverheating > 0)
        {
            // Example: with a limit of 10, an increase of 2 and a decrease of 4, five shots
            // overheat the weapon, and it stays locked for 2.5 seconds while heat falls to zero.
            float decrease = overheatingDecrease * Time.deltaTime;
            if (currentOverheating <= decrease)
            {
                currentOverheating = 0;
                UpdateOverheatingStatus(false);
            }
            else
            {
                currentOverheating -= decrease;
            }


            // The tint is refreshed only here, so a shot changes the colour on the next frame;
            // when heat reaches zero this sets the colour for a fraction of 0.
            SetOverheatingVisual(currentOverheating / overheatingLimit);
        }
    }


    private void SetOverheatingVisual(float perc)
    {
        if (overheatingVisual.meshRenderer != null)
        {
            perc = Mathf.Clamp(perc, 0, 1);
            if (overheated)
            {
                // A separate curve is used while overheated, so the colour can change differently
                // during the locked cool-down.
                perc = overheatingVisual.colourModifierOverheat.Evaluate(perc);
            }
            else
            {
                perc = overheatingVisual.colourModifier.Evaluate(perc);
            }

            Color currentColour = Color.Lerp(overheatingVisual.colourNormal, overheatingVisual.colourOverheating, perc);
            overheatingVisual.meshRenderer.material.SetColor("_EmissionColor", currentColour);
        }
    }


    private void OnFireEvent()
    {
        currentOverheating += this.overheatingIncrease;

        if (currentOverheating >= this.overheatingLimit)
        {
            currentOverheating = this.overheatingLimit;
            UpdateOverheatingStatus(true);
        }
    }

    protected void UpdateOverheatingStatus(bool isOverheating)
    {
        // Reacts only to changes, so the overheat sound plays once per transition into the
        // overheated state, and only when both the audio controller and the collection are set.
        if (overheated == isOverheating)
        {
            return;
        }
        overheated = isOverheating;

        if (overheated && overheatAudioController && overheatAudioCollection)
        {
            overheatAudioController.PlayOneShot(overheatAudioCollection);
        }
    }
}
