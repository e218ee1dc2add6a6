/*
 * Pulses an image's alpha faster and more strongly as the current player's health drops. Each
 * frame it moves a phase timer forward and samples the curve with it. When there is no current
 * player or player control, the image is cleared to alpha zero.
 */
using UnityEngine;
using UnityEngine.UI;


public class ZS_UIHealthPulse : MonoBehaviour
{
    [SerializeField]
    private Image                       image                       = null;

    [SerializeField]
    private AnimationCurve              curve                       = null;

    [SerializeField]
    private float                       exp                         = 2f;

    [SerializeField]
    private float                       pulsingTime                 = 0.2f;


    private float                       time                        = 0f;

    protected void             Update()
    {
        ZS_GameManagerClient.ConnectedPlayer player = SingletonBase<ZS_GameManagerClient>.Instance.CurrentPlayer;
        ZS_PlayerControl playerControl = null;

        if (player != null && (playerControl = player.connectedPlayer.player.control) != null)
        {
            float modPulsingTime = pulsingTime;

            // The period is kept above zero so the wrap loop and the division below cannot divide
            // by zero or loop forever.
            if (modPulsingTime <= 0f)
            {
                modPulsingTime = 0.001f;
            }

            float hp = playerControl.Health.HealthPerc;
            float inverseHp = 1f - hp;

            // Time advances in proportion to missing health. For example, with HealthPerc 0.25 the
            // phase runs at 0.75 of real speed, and below the curve value is scaled by 0.75 too.
            // At HealthPerc 1 the phase stops and alpha is 0.
            time += Time.deltaTime * inverseHp;

            // Wraps the phase like a modulo. For example, 0.45 with a period of 0.2 becomes 0.05.
            while (time > modPulsingTime)
            {
                time -= modPulsingTime;
            }

            float alpha = curve.Evaluate(time / modPulsingTime) * inverseHp;

            SetAlpha(alpha);
        }
        else
        {
            SetAlpha(0f);
        }
    }

    private void SetAlpha(float alpha)
    {
        Color c = image.color;
        c.a = alpha;
        image.color = c;
    }
}
