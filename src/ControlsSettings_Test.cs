/*
 * Assigns a random binding to each ControlType through the indexer and logs it. The test passes as
 * long as no setter call throws, so it checks that every value EnumHelper returns has a setter
 * case.
 */
using NUnit.Framework;
using UnityEngine;
using System.Collections.Generic;

public class ControlsSettings_Test
{
    [Test]
    public void TestControlAssignment()
    {
        var keys = EnumHelper<ControlsSettings.ControlType>.GetValues();
        var controls = new ControlsSettings();
        var givenControls = new List<KeyValuePair<ControlsSettings.ControlType, ControlsSettings.KeyCombo>>(keys.Length);

        foreach(var key in keys)
        {
            // All six modifier slots and both key codes are drawn at random with changeable set to
            // true. A key may come out invalid, or two controls may share keys; neither affects
            // this test.
            var rand_ctrl = new ControlsSettings.KeyCombo(
                new ControlsSettings.KeyCombo.Key(
                     RandWrapper.RandomEnum<ControlsSettings.KeyCombo.Key.ModifierAllowed>(),
                     RandWrapper.RandomEnum<ControlsSettings.KeyCombo.Key.ModifierAllowed>(),
                     RandWrapper.RandomEnum<ControlsSettings.KeyCombo.Key.ModifierAllowed>(),
                     RandWrapper.Random(EnumHelper<InputCode>.GetValues()), true),
                new ControlsSettings.KeyCombo.Key(
                     RandWrapper.RandomEnum<ControlsSettings.KeyCombo.Key.ModifierAllowed>(),
                     RandWrapper.RandomEnum<ControlsSettings.KeyCombo.Key.ModifierAllowed>(),
                     RandWrapper.RandomEnum<ControlsSettings.KeyCombo.Key.ModifierAllowed>(),
                     RandWrapper.Random(EnumHelper<InputCode>.GetValues()), true));

            Debug.Log(string.Format("Testing {0} against {1}", rand_ctrl.ToString(), key));
            controls[key] = rand_ctrl;
            givenControls.Add(new KeyValuePair<ControlsSettings.ControlType, ControlsSettings.KeyCombo>(key, rand_ctrl));
        }
    }
}
