/*
 * Concrete blip that moves its sprite renderer's transform, makes the sprite fully opaque on
 * Awake, and lets SetColour replace only red, green and blue while keeping the current alpha.
 */
using UnityEngine;

public class ZS_MinimapBlip_Test : ZS_MinimapBlip
{
    protected override void Awake()
    {
        base.Awake();

        var channel = blipRenderer.color;
        channel.a = 1;
        blipRenderer.color = channel;
    }

    protected override Transform BlipTransform()
    {
        return blipRenderer.transform;
    }

    public override void SetColour(Color colour)
    {
        base.SetColour(colour);

        var chan = blipRenderer.color;
        chan.r = colour.r;
        chan.g = colour.g;
        chan.b = colour.b;
        blipRenderer.color = chan;
    }
}
